/*
 * Reads and writes automation settings through an injected storage endpoint, taking one lock
 * around each call so that no read overlaps a write made through this class. A null log is
 * tolerated and only skips the startup message.
 */
using AbLog.Commons.Interfaces;
using WashAndGo.Commons.Model.Storage;
using WashAndGo.Commons.Model.Storage.v1;

namespace AbBrowser.Core.Service
{
    public class AutomationService
    {
        private readonly IAbLog _log;
        private readonly StorageEndpoint<AutomationSettings> _storageEndpoint;
        /// <summary>
        /// Static, so every instance in the process shares this lock; two services on different
        /// endpoints still wait for each other.
        /// </summary>
        private static readonly object _storageLock = new object();

        public AutomationService(IAbLog log, StorageEndpoint<AutomationSettings> storageEndpoint)
        {
            _log = log;
            _storageEndpoint = storageEndpoint;
            _log?.Info("Initialized Automation Service");
        }

        public AutomationSettings GetSettings()
        {
            lock (_storageLock)
            {
                return _storageEndpoint.Read();
            }
        }

        public void SetSettings(AutomationSettings settings)
        {
            lock (_storageLock)
            {
                _storageEndpoint.Write(settings);
            }
        }
    }
}
