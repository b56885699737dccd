using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Api.Results.ResultTree;
using RegCleaner;
using WashAndGo.Api.Helper;

namespace WashAndGo.Api
{
    /// <summary>
    /// Base for background searches. Registry scanning runs before the subclass's worker, and
    /// status events are raised every 100 ms while the search is running.
    /// </summary>
    public abstract class SearchBase : ProgressItemCancelable
    {
        private Scanner m_scanner = new Scanner();

        /// <summary>
        /// Name of item currently scanned (usually: application name)
        /// </summary>
        public abstract String CurrentlyScannedApplicationName { get; }

        /// <summary>
        /// True if Search as started
        /// </summary>
        public abstract bool IsInitialized { get; }

        /// <summary>
        /// Location in filesystem/registry which is actually searched
        /// </summary>
        public abstract String CurrentFilesystemOrRegistrySearchLocation { get; }

        /// <summary>
        /// Number of Dirs_files saved in database
        /// </summary>
        public abstract long NumberOfFilesAndDirsSavedInTheDatabase { get; }

        /// <summary>
        /// Number of Directories and Paths to be deleted
        /// </summary>
        public abstract long NumberOfFilesAndDirsAndRegisryKeysToBeDeletedOrChanged { get; }

        public abstract long NumberOfTraces { get; }

        public abstract Dictionary<CleaningMode, FileSizeResults> CleaningModeFileSizeResults { get; }

        public abstract IResultTreeNode ResultsTree { get; }

        public abstract IEnumerable<IResultTreeNode> OnlySearchTheseApplications { set; }

        /// <summary>
        /// Gets the number of files and dirs to be deleted or changed.
        /// </summary>
        /// <value>The number of files and dirs to be deleted or changed.</value>
        public abstract long NumberOfFilesAndDirsToBeDeletedOrChanged { get;}

        /// <summary>
        /// Gets the number of registry keys to be deleted or changed.
        /// </summary>
        /// <value>The number of registry keys to be deleted or changed.</value>
        public abstract long NumberOfRegistryKeysToBeDeletedOrChanged { get;}

        protected long NumberOfRegBadKeys
        {
            get
            {
                return m_scanner.BadRegistryKeysCount;
            }
        }

        internal Scanner RegScanner
        {
            get
            {
                return m_scanner;
            }
        }
        
        public bool ScanRegistry { get; set; }
        public bool QuickSearch { get; set; }

        /// <summary>
        /// Gets or sets the search exceptions.
        /// </summary>
        /// <value>
        /// The search exceptions.
        /// </value>
        public string[] SearchExceptions { get; set; }

        /// <summary>
        /// Class for searching all kind all things.
        /// </summary>
        public SearchBase()
        {
            // Registry scanning is on unless the caller turns it off before starting.
            ScanRegistry = true;
            Status = StatusTypes.NotStarted;
        }

        /// <summary>
        /// Creates the backup.
        /// </summary>
        /// <param name="backupFolder">The backup folder.</param>
        /// <param name="isGermanLanguage">if set to <c>true</c> [is German language].</param>
        /// <param name="version">The version.</param>
        /// <returns>
        /// Entry in json file which will be used by RestoreBackup.
        /// </returns>
        public Backup CreateBackup(string backupFolder, bool isGermanLanguage, double version)
        {
            return new Backup(this, backupFolder, isGermanLanguage,version);
        }
        /// <summary>
        /// The worker thread runs at the caller's current thread priority.
        /// </summary>
        public override void Start()
        {
            Start(Thread.CurrentThread.Priority);
        }

        /// <summary>
        /// Startet die Suche asynchron und löst am Ende das Done-Event aus. Das Doneevent wird auf dem
        /// Background-Thread ausgelöst. Events müssen deshalb durch den konsumierenden Benutzer
        /// marshallt werden.
        /// </summary>
        /// <param name="priority">Priorität des Threads.</param>
        public async Task StartAsync(ThreadPriority priority)
        {
            await Task.Run(()=>{
                try
                {
                    Status = StatusTypes.Started;

                    // Signalled in the finally block, so the waiting thread is released even when
                    // the worker throws.
                    AutoResetEvent resetEvent = new AutoResetEvent(false);

                    ThreadPool.QueueUserWorkItem(new WaitCallback((e) =>
                    {
                        try
                        {
                            Thread.CurrentThread.Priority = priority;

                            scanRegistry();

                            worker();
                        }
                        catch (Exception ex)
                        {
                            // Kept on this pool thread: the search ends as Error.
                            Status = StatusTypes.Error;
                            try
                            {
                                AbLogHelper.AbLogInstance.Instance.Error("Error while scanning for patterns", ex);
                            }
                            catch (Exception)
                            {

                            }
                        }
                        finally
                        {
                            resetEvent.Set();
                        }
                    }));

                    bool running = true;
                    // Raises status events every 100 ms until running is cleared. Because the flag
                    // is a captured local without synchronisation, it can tick a few more times
                    // after the work ends.
                    ThreadPool.QueueUserWorkItem(new WaitCallback((e) =>
                    {
                        do
                        {
                            throwStatusChangedEvent();
                            Thread.Sleep(100);
                        } while (running);
                    }
                    ));

                    resetEvent.WaitOne();

                    running = false;

                    // The wait is released by the finally block also when the worker failed; that
                    // search keeps Error.
                    if (Status != StatusTypes.Error)
                    {
                        Status = StatusTypes.Done;
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        AbLogHelper.AbLogInstance.Instance.Error("Error during Scan for patterns", e);
                    }
                    catch (Exception)
                    {

                    }
                }
            });
        }

        /// <summary>
        /// Startet die Suche asynchron und löst am Ende das Done-Event aus. Das Doneevent wird auf dem
        /// Background-Thread ausgelöst. Events müssen deshalb durch den konsumierenden Benutzer
        /// marshallt werden.
        /// </summary>
        /// <param name="priority">Priorität des Threads.</param>
        public void Start(ThreadPriority priority)
        {
            // Same flow as StartAsync, but returns at once without a task to await, so completion
            // is known only from Status and the events.
            ThreadPool.QueueUserWorkItem(new WaitCallback((e) =>
            {
                try
                {
                    Status = StatusTypes.Started;

                    AutoResetEvent resetEvent = new AutoResetEvent(false);

                    ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
                        {
                            try
                            {
                                Thread.CurrentThread.Priority = priority;

                                scanRegistry();

                                worker();
                            }
                            catch (Exception stex)
                            {
                                Status = StatusTypes.Error;
                                try
                                {
                                    AbLogHelper.AbLogInstance.Instance.Error("Error while scanning for patterns", stex);
                                }
                                catch (Exception)
                                {

                                }
                            }
                            finally
                            {
                                resetEvent.Set();
                            }
                        }));

                    bool running = true;
                    ThreadPool.QueueUserWorkItem(new WaitCallback((by) =>
                        {
                            do
                            {
                                throwStatusChangedEvent();
                                Thread.Sleep(100);
                            } while (running);
                        }
                        ));

                    resetEvent.WaitOne();

                    running = false;
                    if (Status != StatusTypes.Error)
                    {
                        Status = StatusTypes.Done;
                    }
                }
                catch (Exception ce)
                {
                    try
                    {
                        AbLogHelper.AbLogInstance.Instance.Error("Error during Scan for patterns", ce);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }));
        }

        /// <summary>
        /// Starts the asynchronous registry scan and does not wait for it, so worker runs alongside
        /// the registry scan.
        /// </summary>
        protected void scanRegistry()
        {
            if (ScanRegistry)
            {
                RegScanner.ScanAllAsync();
            }
        }

    }
}
