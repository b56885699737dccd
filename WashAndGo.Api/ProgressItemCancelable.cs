using System.Collections.Generic;
using AbLog.Commons.Interfaces;

namespace WashAndGo.Api {
    /// <summary>
    /// Represents a cancelable task running in the background
    /// </summary>
    public abstract class ProgressItemCancelable : ProgressItem {
        /// <summary>
        /// Shared by all instances; guards _isWorking, which is touched from pool threads and from
        /// CancelAll.
        /// </summary>
        readonly static object _lock = new object();
        private readonly static List<ProgressItemCancelable> _isWorking = new List<ProgressItemCancelable>();
        private StatusType _currentStatus;

        /// <summary>
        /// Overriden in <see cref="ProgressItemCancelable"/>. Cancels 
        /// the worker task.
        /// </summary>
        public abstract void Cancel();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressItemCancelable"/>
        /// class.
        /// </summary>
        /// <param name="log">The log.</param>
        public ProgressItemCancelable(IAbLog log)
            : base(log) {
            // Last status seen by OnProgressChanged; the registry of running tasks is kept by
            // comparing against it on each progress tick.
            _currentStatus = Status;

            ProgressChanged += OnProgressChanged;
        }

        /// <summary>
        /// Cancels all tasks.
        /// </summary>
        public static void CancelAll() {
            // Takes a snapshot under the lock and cancels outside it, so a Cancel that ends up
            // touching the list cannot deadlock or break the enumeration.
            List<ProgressItemCancelable> isWorking = new List<ProgressItemCancelable>();

            lock (_lock) {
                isWorking.AddRange(_isWorking);
            }

            foreach (ProgressItemCancelable task in isWorking) {
                task.Cancel();
            }
        }

        /// <summary>
        /// Membership follows status only through progress ticks, so a task is listed once a tick
        /// sees Started and removed once a tick sees Done; a status passed between two ticks is
        /// never seen.
        /// </summary>
        private void OnProgressChanged(object sender, System.EventArgs e) {
            if (_currentStatus != Status) {
                if (Status == StatusType.Started) {
                    lock (_lock) {
                        _isWorking.Add(this);
                    }
                }
                else if (Status == StatusType.Done) {
                    lock (_lock) {
                        _isWorking.Remove(this);
                    }
                }

                _currentStatus = Status;
            }
        }
    }
}
