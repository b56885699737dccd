using System;

namespace AbRegistryScanner.Events
{
    /// <summary>
    /// A special type which is used for triggering events
    /// </summary>
    public class ScanProgressEventArgs
    {
        /// <summary>
        /// Message to present to the user
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// An exception, if any.
        /// </summary>
        public Exception Exception { get; set; }
        /// <summary>
        /// Quick percentage
        /// </summary>
        public int Percentage { get; set; }
        /// <summary>
        /// Current step of the task, for instance step 1 in 3
        /// </summary>
        public int CurrentStep { get; set; }
        /// <summary>
        /// Total number of steps, for instance step 1 in 3
        /// </summary>
        public int OverallSteps { get; set; }
    }
}
