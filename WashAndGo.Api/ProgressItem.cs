using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using AbLog.Commons.Interfaces;

namespace WashAndGo.Api {
    /// <summary>
    /// Provides a running background task to be presented in ui as a 
    /// sidebar item with progress indicator.
    /// </summary>
    public abstract class ProgressItem : INotifyPropertyChanged {
        private StatusType _status;

        /// <summary>
        /// Override to provide a *we're working!* method. To indicate 
        /// progress, change the values of <see cref="Progress"/> and call
        /// <see cref="ProgressItem.InvokeProgressChangedEvent"/>.
        /// </summary>
        protected abstract void Worker();

        /// <summary>
        /// Raised when [progress changed].
        /// </summary>
        public event EventHandler ProgressChanged;

        /// <summary>
        /// Raised when started.
        /// </summary>
        public event EventHandler Started;

        /// <summary>
        /// Raised when process finished successfully.
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// Raised when process finished with error.
        /// </summary>
        public event EventHandler Failed;

        /// <summary>
        /// Gets or sets the status (started, done)
        /// </summary>
        public StatusType Status {
            get => _status;
            set {
                // Events fire only on an actual change, so setting the same status twice raises
                // nothing and notifies nobody.
                if (_status != value) {
                    // inform viewmodel about change
                    SetField(ref _status, value);

                    // Events run on the thread-pool thread that set the status, not on the UI
                    // thread, so UI handlers must marshal themselves.
                    switch (value) {
                        // caller has to set value explicitly
                        case StatusType.Started:
                            Started?.Invoke(this, null);
                            break;
                        case StatusType.Done:
                            Finished?.Invoke(this, null);
                            break;
                        case StatusType.Error:
                            Failed?.Invoke(this, null);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the log for the derived class
        /// </summary>
        protected IAbLog Log { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressItem"/> class.
        /// </summary>
        /// <param name="log">The Ablog</param>
        protected ProgressItem(IAbLog log) {
            Log = log;
        }

        /// <summary>
        /// Start executing <see cref="ProgressItem.Worker"/>
        /// </summary>
        public virtual void Start() {
            // The outer work item only coordinates: it marks Started, runs the worker on a second
            // pool thread, runs a progress pump on a third, and blocks until the worker signals.
            ThreadPool.QueueUserWorkItem(e => {
                Status = StatusType.Started;

                AutoResetEvent evtDone = new AutoResetEvent(false);

                // Every exception from Worker is caught here, so a failure never escapes the pool
                // thread; it only sets Error and logs.
                ThreadPool.QueueUserWorkItem(i => {
                    try {
                        Worker();
                    }
                    catch (OperationCanceledException) {
                        Status = StatusType.Error;
                        Log?.Info("Cleaning/Backup cancelled");
                    }
                    catch (System.IO.DirectoryNotFoundException ex) {
                        Status = StatusType.Error;
                        Log?.Error("Error in Cleaning/Backup - " + ex.ToString());
                    }
                    catch (Exception ex) {
                        Status = StatusType.Error;
                        Log?.Error("Error in Cleaning/Backup - " + ex.ToString());
                    }

                    // Set after the catch blocks so the waiting thread is released whether Worker
                    // returned or threw.
                    evtDone.Set();
                });

                bool running = true;

                // Raises ProgressChanged about every 500 ms while the worker runs, so listeners
                // poll progress even if Worker never reports it.
                ThreadPool.QueueUserWorkItem(x => {
                    do {
                        InvokeProgressChangedEvent();

                        Thread.Sleep(500);
                    } while (running);
                });

                // wait for thread to end
                evtDone.WaitOne();
                // The pump checks this flag only after each sleep, so it can raise one more
                // ProgressChanged after the worker has ended.
                running = false;

                // A failed run keeps Error, so it raises Failed and not Finished.
                if (Status != StatusType.Error)
                {
                    Status = StatusType.Done;
                }
            });
        }

        #region helper

        /// <summary>
        /// Invokes <see cref="ProgressChanged"/>. Mostly used by derived 
        /// classes.
        /// </summary>
        protected void InvokeProgressChangedEvent() {
            ProgressChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the value of Property and calls
        /// <see cref="PropertyChanged"/> if value changes.
        /// </summary>
        /// <typeparam name="T">The type to be covered</typeparam>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        ///   <c>true</c> if <paramref name="value"/> has changed; otherwise,
        ///   <c>false</c>.
        /// </returns>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null) {
            // Returning false on equal values suppresses PropertyChanged, which Status relies on
            // to avoid duplicate notifications.
            if (EqualityComparer<T>.Default.Equals(field, value)) {
                return false;
            }

            field = value;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            return true;
        }

        #endregion
    }
}
