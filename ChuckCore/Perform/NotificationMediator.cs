using System;
using System.Threading;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Results;
using DriveScan.EventArgs;

namespace ChuckCore.Perform
{
    /// <summary>
    /// Hands the search's progress and findings to its listeners, on the searching thread when
    /// InvokeEventsSynchronus is set, else on the thread pool.
    /// </summary>
    public class NotificationMediator
    {
        public event Action<ActionStep> ActionStarted;
        public event Action<ActionStep> ActionFinished;
        public event ThreadExceptionEventHandler ThreadException;
        public event EventHandler Disposed;
        public event Action<WgoResults> WashAndGoResultsCreated;
        public event Action<FileState> FileStateCreated;
        public event Action<FileState> FileStateRemoved;
        public event Action<FileContentState> FileContentStateCreated;
        public event Action<RegistryKeyState> RegistryKeyStateCreated;
        public event EventHandler<CreatingDatabaseEventArgs> NumberFilesScannedChanged;

        /// <summary>
        /// The searching thread writes ScanStatus without a lock.
        /// </summary>
        public ScanStatus ScanStatus { get; } = new ScanStatus();

        /// <summary>
        /// Off by default. Listeners then run on pool threads, in no set order, and possibly after
        /// Done has been raised.
        /// </summary>
        public bool InvokeEventsSynchronus { get; set; }

        internal void InvokeActionStarted(ActionStep step) => Invoke(ActionStarted, handler => handler(step));
        internal void InvokeActionFinished(ActionStep step) => Invoke(ActionFinished, handler => handler(step));
        internal void InvokeThreadException(object sender, Exception exception) => Invoke(ThreadException, handler => handler(sender, new ThreadExceptionEventArgs(exception)));
        internal void InvokeDisposed(object sender) => Invoke(Disposed, handler => handler(sender, EventArgs.Empty));
        internal void InvokeWashAndGoResultsCreated(WgoResults results) => Invoke(WashAndGoResultsCreated, handler => handler(results));
        internal void InvokeFileStateCreated(FileState state) => Invoke(FileStateCreated, handler => handler(state));
        internal void InvokeRegistryKeyStateCreated(RegistryKeyState state) => Invoke(RegistryKeyStateCreated, handler => handler(state));
        internal void InvokeNumberFilesScannedChanged(object sender, CreatingDatabaseEventArgs e) => Invoke(NumberFilesScannedChanged, handler => handler(sender, e));

        private void Invoke<T>(T handler, Action<T> invoke) where T : Delegate
        {
            if (handler == null)
            {
                return;
            }

            // The handler list is the one present when the Invoke method is called, so a listener
            // added later misses events already queued.
            if (InvokeEventsSynchronus)
            {
                invoke(handler);
            }
            else
            {
                // An exception from a listener is not caught here, in either mode.
                ThreadPool.QueueUserWorkItem(delegate { invoke(handler); });
            }
        }
    }
}
