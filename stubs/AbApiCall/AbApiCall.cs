// Stand-in for the maker's web API client (not in this tree): the maker's server is not here, so a call sends nothing; it appends the request's data to AbApiCalls.log in the application's local data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AbSettings;

namespace AbApi
{
    public class AbApiCall
    {
        private static readonly object FileLock = new object();

        /// <summary>
        /// Analytics go with a call only from this time on, unless SendAnalyticsWithoutTimeRestrictions is set.
        /// </summary>
        public static DateTime NextAnalyticsOnCallFineDateTime { get; set; } = DateTime.MinValue;

        public bool SendAnalyticsWithoutTimeRestrictions { get; set; }

        public bool UiNotifications { get; set; } = true;

        public Dictionary<string, string> data = new Dictionary<string, string>();

        public event EventHandler ApiCallFinished;

        public void Call(bool asynchronous)
        {
            if (asynchronous)
            {
                ThreadPool.QueueUserWorkItem(state => Call(false));
                return;
            }

            var analytics = SendAnalyticsWithoutTimeRestrictions || DateTime.Now >= NextAnalyticsOnCallFineDateTime;
            var line = string.Join("\t", new[] { DateTime.Now.ToString("o"), "analytics=" + analytics }
                .Concat(data.Select(pair => pair.Key + "=" + pair.Value)));
            lock (FileLock)
            {
                Directory.CreateDirectory(G.S.DataFolder);
                File.AppendAllText(Path.Combine(G.S.DataFolder, "AbApiCalls.log"), line + Environment.NewLine);
            }

            ApiCallFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
