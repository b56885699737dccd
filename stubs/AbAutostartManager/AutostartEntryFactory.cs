// Stand-in for the maker's AbAutostartManager library (not in this tree): gives the scheduled task of a name.
using System.IO;
using AbAutostartManager.Enum;
using AbAutostartManager.Interface;
using AbCommons.Helper;
using AbCommons.Models;

namespace AbAutostartManager
{
    public static class AutostartEntryFactory
    {
        /// <summary>
        /// The task of this name, to look up or delete.
        /// </summary>
        public static AutostartTaskSchedulerEntry GetAutostartTaskSchedulerEntry(AppInformation appInformation, string entryName, string path)
        {
            return GetAutostartTaskSchedulerEntry(appInformation, entryName, path, null, null, null, StartTrigger.Logon, false, false, null, null);
        }

        /// <summary>
        /// A task that starts path with arguments at logon or on the time trigger; CreateEntry registers it.
        /// </summary>
        public static AutostartTaskSchedulerEntry GetAutostartTaskSchedulerEntry(AppInformation appInformation, string entryName, string path, string arguments,
            string description, string workingDirectory, StartTrigger startTrigger, bool forAllUsers, bool startWithAdminRights, string userName, ITimeTrigger timeTrigger)
        {
            return new AutostartTaskSchedulerEntry
            {
                Name = entryName,
                Path = path,
                Arguments = arguments,
                Description = description,
                WorkingDirectory = workingDirectory,
                StartTrigger = startTrigger,
                ForAllUsers = forAllUsers,
                StartWithAdminRights = startWithAdminRights,
                UserName = userName,
                TimeTrigger = timeTrigger,
                StoreFile = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation), "AutostartEntries.json")
            };
        }
    }
}
