/*
 * Handles startup command-line arguments. They become a dictionary, with "-uninstall" passed in as
 * a known flag. When that flag is present, the code counts an uninstall event and makes one API
 * call on a pool thread, waits for it and shuts the WPF application down. Exceptions are returned,
 * not thrown. Null means no failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using AbCommons.Collections;
using AbGui.Models;

namespace AbApi
{
    public class CommandLineApi
    {
        public static Exception ExecuteCommandLineCommandsAndShutdownIfNecessary(string[] args)
        {
            return ExecuteCommandLineCommandsAndShutdownIfNecessary(DictionaryHelper.CommandLineArgsToDictionary(args, new List<string>() { "-uninstall" }));
        }

        /// <summary>
        /// Performs actions based on command line. If shutdown is needed, there will be shutdown at the end of this call.
        /// </summary>
        static Exception ExecuteCommandLineCommandsAndShutdownIfNecessary(Dictionary<string,string> commandLineArguments)
        {
            try
            {

          
            if (commandLineArguments.ContainsKey("-uninstall"))
            {
                Analytics.IncrementOnce("UNINSTALLED", 1);
                var wh = new ManualResetEvent(false);
                var api = new AbApiCall();
                api.SendAnalyticsWithoutTimeRestrictions = true;
                api.ApiCallFinished += (sender, e) =>
                                           {
                                               wh.Set();
                                           };
                api.UiNotifications = false;
                api.data.Add("uninstalling","true");
                ThreadPool.QueueUserWorkItem(state => api.Call(false));
                // The wait ends when ApiCallFinished sets the event or after 15000 ms, whichever
                // comes first. Shutdown follows either way.
                wh.WaitOne(15000);

                Application.Current.Shutdown();
            }
            }catch(Exception ex)
            {
                return ex;
            }
            return null;
        }

    }
}
