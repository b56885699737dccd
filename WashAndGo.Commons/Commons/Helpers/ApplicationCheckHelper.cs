/*
 * Detects running web browsers and settles, by policy or by asking the user, how a search should
 * deal with them before it runs. One process snapshot is shared by six CheckProcessHelper
 * instances, one per browser. For each running browser, its application ids are passed through
 * ApplicationIdHelper.FilterIgnoredByCleaner, and the surviving ids decide whether any action is
 * needed. Depending on the final policy, those ids are added to the search's temporary blacklist
 * or the browser processes are killed. The method returns false only when no policy could be
 * settled, and true otherwise.
 */
using AbLog.Commons.Interfaces;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using WashAndGo.Api;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Commons.Interfaces;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Commons.View.Dialogs;

namespace WashAndGo.Commons.Helpers
{
    public static class ApplicationCheckHelper
    {

        public static bool CheckForRunningBrowsers(ExternalApplicationPolicy? policy, Search search, ReportBase.TranslateLanguageCallback translate, IAbLog log, IDialogHost dialogHost = null)
        {
            // A single process list is read once and handed to every helper, so all six checks see
            // the same moment and the system is enumerated only once.
            Process[] processes = Process.GetProcesses();
            CheckProcessHelper chrome = new CheckProcessHelper(CheckProcessHelper.CHROME, processes);
            CheckProcessHelper ie = new CheckProcessHelper(CheckProcessHelper.INTERNETEXPLORER, processes);
            CheckProcessHelper firefox = new CheckProcessHelper(CheckProcessHelper.FIREFOX, processes);
            CheckProcessHelper opera = new CheckProcessHelper(CheckProcessHelper.OPERA, processes);
            CheckProcessHelper safari = new CheckProcessHelper(CheckProcessHelper.SAFARI, processes);
            CheckProcessHelper edge = new CheckProcessHelper(CheckProcessHelper.EDGE, processes);

            // When no browser is running, nothing else happens and the method returns true, even
            // if policy is null.
            if (chrome.IsRunning || ie.IsRunning || firefox.IsRunning || opera.IsRunning || safari.IsRunning || edge.IsRunning)
            {
                // Ids are gathered only for the browsers that are running, after the cleaner's
                // ignore filter has removed some of them.
                List<long> ids = new List<long>();

                if (chrome.IsRunning)
                    ids.AddRange(ApplicationIdHelper.FilterIgnoredByCleaner(ApplicationIdHelper.ChromeIds, log));
                if (ie.IsRunning)
                    ids.AddRange(ApplicationIdHelper.FilterIgnoredByCleaner(ApplicationIdHelper.InternetExplorerIds, log));
                if (firefox.IsRunning)
                    ids.AddRange(ApplicationIdHelper.FilterIgnoredByCleaner(ApplicationIdHelper.FirefoxIds, log));
                if (opera.IsRunning)
                    ids.AddRange(ApplicationIdHelper.FilterIgnoredByCleaner(ApplicationIdHelper.OperaIds, log));
                if (safari.IsRunning)
                    ids.AddRange(ApplicationIdHelper.FilterIgnoredByCleaner(ApplicationIdHelper.SafariIds, log));
                if (edge.IsRunning)
                    ids.AddRange(ApplicationIdHelper.FilterIgnoredByCleaner(ApplicationIdHelper.EdgeIds, log));

                // If filtering removed every id, there is nothing to act on: no dialog is shown,
                // no process is killed, and the method returns true.
                if (ids.Count > 0)
                {
                    if (policy == ExternalApplicationPolicy.AskFirst)
                    {
                        // The host's ShowDialog flag is raised only for the time the modal dialog
                        // is open and lowered right after it returns.
                        if (dialogHost != null)
                        {
                            dialogHost.ShowDialog = true;
                        }
                        // The dialog gets one flag per browser so it can show which of them are
                        // running.
                        CloseApplicationsDialog dialog = new CloseApplicationsDialog()
                        {
                            Title = translate("WashAndGo.Dialog.CloseApplications.Browser.Title"),
                            Description = translate("WashAndGo.Dialog.CloseApplications.Browser.Desc"),
                            Mode = CloseApplicationMode.Browser,
                            Chrome = chrome.IsRunning,
                            InternetExplorer = ie.IsRunning,
                            Firefox = firefox.IsRunning,
                            Opera = opera.IsRunning,
                            Safari = safari.IsRunning,
                            Edge = edge.IsRunning,
                            Topmost = true,
                            Owner = Application.Current.MainWindow
                        };
                        dialog.ShowDialog();
                        if (dialogHost != null)
                        {
                            dialogHost.ShowDialog = false;
                        }
                        // The user's choice replaces the incoming policy, so the branches below
                        // treat a dialog answer and a preset policy the same way.
                        policy = dialog.Result;
                    }

                    // A null policy here, whether passed in or returned by the dialog, makes the
                    // caller get false.
                    if (policy == null)
                        return false;
                    else if (policy == ExternalApplicationPolicy.Ignore)
                    {
                        // With Ignore, the browsers keep running and their filtered ids go into
                        // the search's TemporaryBlacklistedIds.
                        search.TemporaryBlacklistedIds.AddRange(ids);
                    }
                    else if (policy == ExternalApplicationPolicy.Close)
                    {
                        // Close kills only the processes captured in the snapshot at the start; a
                        // browser started after that point is not affected.
                        if (chrome.IsRunning)
                            chrome.Kill();
                        if (ie.IsRunning)
                            ie.Kill();
                        if (firefox.IsRunning)
                            firefox.Kill();
                        if (opera.IsRunning)
                            opera.Kill();
                        if (safari.IsRunning)
                            safari.Kill();
                        if (edge.IsRunning)
                            edge.Kill();
                    }
                }
            }

            // Also reached for any policy value other than Ignore or Close, which leaves both the
            // processes and the search unchanged.
            return true;
        }
    }
}
