/*
 * Carries a message plus the current and total step counts for EntryDeletedEvent callbacks.
 */
namespace AbRegistryScanner.Events
{
    public class EntryDeletedEventArgs
    {
        public string Message { get; set; }

        public int CurrentStep { get; set; }
        public int OverallSteps { get; set; }
    }

}
