/*
 * Keeps cleaning statistics in results.json under the local app data folder: the time of the last
 * cleaning, the last result and a running all-time total. The constructor loads the file into a
 * cached settings object, and the private property setters write the whole object back whenever a
 * value changes. ResultsChanged is raised after each store, reset or reload so listeners can
 * refresh. Reads and writes share a static lock across every instance.
 */
using AbLog.Commons.Interfaces;
using WashAndGo.Api.Model;
using WashAndGo.Commons.Model;
using WashAndGo.Commons.Model.Storage;
using System;
using System.Linq;
using AbCommons.Helper;
using AbCommons.Models;

namespace WashAndGo.Common.Services
{
    public class CleaningResultService
    {
        private static readonly object _storageLock = new object();
        private readonly IAbLog _log;
        private readonly StorageEndpoint<CleaningResultSettings> _storageEndpoint;
        
        /// <summary>
        /// In-memory copy of the file; GetSettings never leaves it null, so the property getters
        /// can read it directly.
        /// </summary>
        private CleaningResultSettings _cleaningResultSettings;
        
        public event EventHandler<EventArgs> ResultsChanged;
        public DateTime LastCleaning
        {
            get => _cleaningResultSettings.LastCleaning;
            // Writes to disk only when the new value differs under !=, so setting the same value
            // again does no I/O.
            private set
            {
                if (_cleaningResultSettings.LastCleaning != value)
                {
                    _cleaningResultSettings.LastCleaning = value;
                    SetSettings();
                }
            }
        }
        public CleaningResultValueObject LastCleaningResult 
        { 
            get => _cleaningResultSettings.LastCleaningResult;
            private set
            {
                if (_cleaningResultSettings.LastCleaningResult != value)
                {
                    _cleaningResultSettings.LastCleaningResult = value;
                    SetSettings();
                }
            }
        }

        public CleaningResultValueObject AllTimeCleaningResult
        {
            get => _cleaningResultSettings.AllTimeCleaningResult;
            private set
            {
                if (_cleaningResultSettings.AllTimeCleaningResult != value)
                {
                    _cleaningResultSettings.AllTimeCleaningResult = value;
                    SetSettings();
                }
            }
        }
        
        public CleaningResultService(IAbLog log, AppInformation appInformation)
        {
            _log = log;
            _storageEndpoint = new StorageEndpoint<CleaningResultSettings>(_log, ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation),
                "results.json");
            
            GetSettings();
            
            _log?.Info("Initialized Cleaning Result Service");
        }
        /// <summary>
        /// Order matters: the last result and time are saved first, then the total is updated, then
        /// the event fires. An exception is logged and suppresses the event, and a null argument
        /// does nothing.
        /// </summary>
        public void StoreLastCleaningValues(CleaningResultValueObject cleaningResultValueObject)
        {
            if (cleaningResultValueObject != null)
            {
                try
                {
                    LastCleaningResult = cleaningResultValueObject;
                    LastCleaning = DateTime.Now;
                    UpdateAllTimeCleaningValues(cleaningResultValueObject);
                    
                    ResultsChanged?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    _log?.Error("Error while storing cleaning result", e);
                }
            }
        }

        /// <summary>
        /// Clears both results, each clear writing the file, but leaves LastCleaning as it was.
        /// </summary>
        public void ResetCleaningValues()
        {
            try
            {
                AllTimeCleaningResult = null;
                LastCleaningResult = null;
                
                ResultsChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                _log?.Error("Error while reseting statistics values", e);
            }
        }

        /// <summary>
        /// Discards the cached values and rereads the file, then notifies listeners even if nothing
        /// changed.
        /// </summary>
        public void Reload()
        {
            GetSettings();
            ResultsChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Commons
        
        /// <summary>
        /// A null read falls back to a fresh CleaningResultSettings.
        /// </summary>
        private void GetSettings()
        {
            lock (_storageLock)
            {
                var settings = _storageEndpoint.Read(true);
                if (settings == null)
                {
                    settings = new CleaningResultSettings();
                }
                _cleaningResultSettings = settings;
            }
        }

        private void SetSettings()
        {
            lock (_storageLock)
            {
                _storageEndpoint.Write(_cleaningResultSettings);
            }
        }

        /// <summary>
        /// The first result becomes the total itself. Later results add their SizeInMB to it and
        /// merge categories by CleaningCategory: a match adds SizeInMB and ItemsDeleted, and a new
        /// category is appended. For example, a total of 100 MB plus a result of 20 MB gives 120
        /// MB.
        /// </summary>
        private void UpdateAllTimeCleaningValues(CleaningResultValueObject cleaningResultValueObject)
        {
            if (cleaningResultValueObject != null)
            {
                try
                {
                    if (AllTimeCleaningResult == null)
                    {
                        AllTimeCleaningResult = cleaningResultValueObject;
                        return;
                    }

                    var allTimeCleaningResult = AllTimeCleaningResult;
                    allTimeCleaningResult.SizeInMB += cleaningResultValueObject.SizeInMB;
                    
                    foreach (var category in cleaningResultValueObject.CategoryResults)
                    {
                        var existingCategory = allTimeCleaningResult.CategoryResults.FirstOrDefault(x => x.CleaningCategory == category.CleaningCategory);
                        if (existingCategory != null)
                        {
                            existingCategory.SizeInMB += category.SizeInMB;
                            existingCategory.ItemsDeleted += category.ItemsDeleted;
                        }
                        else
                        {
                            allTimeCleaningResult.CategoryResults.Add(category);
                        }
                    }
                    // The total is changed in place and never passes through the
                    // AllTimeCleaningResult setter, so the file has to be written explicitly here.
                    SetSettings();
                }
                catch (Exception e)
                {
                    _log?.Error("Error while updating all time cleaning values", e);
                }
            }
        }
        #endregion
    }
}
