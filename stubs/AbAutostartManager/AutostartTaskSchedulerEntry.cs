// Stand-in for the maker's AbAutostartManager library (not in this tree): a scheduled task. The Windows
// Task Scheduler is not here, so the tasks of an application are kept in one JSON file of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using AbAutostartManager.Enum;
using AbAutostartManager.Interface;
using AbAutostartManager.Model.TimeTriggers;

namespace AbAutostartManager
{
    [DataContract]
    [KnownType(typeof(DailyTimeTrigger))]
    [KnownType(typeof(WeeklyTimeTrigger))]
    [KnownType(typeof(MonthlyTimeTrigger))]
    public class AutostartTaskSchedulerEntry
    {
        private static readonly object _storeLock = new object();

        [DataMember] public string Name { get; set; }
        [DataMember] public string Path { get; set; }
        [DataMember] public string Arguments { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string WorkingDirectory { get; set; }
        [DataMember] public StartTrigger StartTrigger { get; set; }
        [DataMember] public bool ForAllUsers { get; set; }
        [DataMember] public bool StartWithAdminRights { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public ITimeTrigger TimeTrigger { get; set; }

        internal string StoreFile { get; set; }

        /// <summary>
        /// True while a task of this name is registered.
        /// </summary>
        public bool IsAutostartEnabled => Find() != null;

        /// <summary>
        /// The registered task's next run from its time trigger; null for a logon task or no task.
        /// </summary>
        public DateTime? GetNextRun()
        {
            var entry = Find();
            if (entry == null || entry.StartTrigger == StartTrigger.Logon || entry.TimeTrigger == null)
                return null;
            return entry.TimeTrigger.GetNextRun(DateTime.Now);
        }

        /// <summary>
        /// Registers the task, replacing one of the same name.
        /// </summary>
        public void CreateEntry()
        {
            lock (_storeLock)
            {
                var entries = Load();
                entries.RemoveAll(e => e.Name == Name);
                entries.Add(this);
                Save(entries);
            }
        }

        public void DeleteEntry()
        {
            lock (_storeLock)
            {
                var entries = Load();
                if (entries.RemoveAll(e => e.Name == Name) > 0)
                    Save(entries);
            }
        }

        private AutostartTaskSchedulerEntry Find()
        {
            lock (_storeLock)
            {
                return Load().Find(e => e.Name == Name);
            }
        }

        private List<AutostartTaskSchedulerEntry> Load()
        {
            if (!File.Exists(StoreFile))
                return new List<AutostartTaskSchedulerEntry>();
            using (var stream = File.OpenRead(StoreFile))
            {
                return (List<AutostartTaskSchedulerEntry>)new DataContractJsonSerializer(typeof(List<AutostartTaskSchedulerEntry>)).ReadObject(stream);
            }
        }

        private void Save(List<AutostartTaskSchedulerEntry> entries)
        {
            using (var stream = File.Create(StoreFile))
            {
                new DataContractJsonSerializer(typeof(List<AutostartTaskSchedulerEntry>)).WriteObject(stream, entries);
            }
        }
    }
}
