using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;
using WashAndGo.Api.Model;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Api.Model
{
    /// <summary>
    /// Outcome of a cleaning run. Only ReportFile raises PropertyChanged, so bindings to the other
    /// properties do not refresh when they change.
    /// </summary>
    public class CleaningResultValueObject : INotifyPropertyChanged
    {
        public long Traces { get; set; }

        public double SizeInMB { get; set; }

        /// <summary>
        /// The program's screens' name for SizeInMB: the same value.
        /// </summary>
        [JsonIgnore]
        public double Size => SizeInMB;

        /// <summary>
        /// The freed MB per file category, summed from CategoryResults; a category without
        /// results is missing.
        /// </summary>
        [JsonIgnore]
        public Dictionary<Filecategories, double> fileCats => CategoryResults
            .GroupBy(result => result.CleaningCategory.ToFilecategory())
            .ToDictionary(group => group.Key, group => group.Sum(result => result.SizeInMB));
        /// <summary>
        /// Size in MB that is not cleared by the normal cleaning that can only be freed after a restart
        /// </summary>
        public double SizeOpenTillRestart { get; set; }

        /// <summary>
        /// Duration to cleanup
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Starts as an empty list so the result logger can enumerate it without a null check.
        /// </summary>
        public List<CleaningCategoryResult> CategoryResults { get; set; } = new List<CleaningCategoryResult>();

        private string _reportFile;

        public string ReportFile
        {
            get
            {
                return _reportFile;
            }
            set
            {
                // Raises the event only on an actual change, so setting the same value again
                // notifies no one.
                if (_reportFile != value)
                {
                    _reportFile = value;
                    this.OnPropertyChanged("ReportFile");
                }
            }
        }

        private void OnPropertyChanged(string value)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(value));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
