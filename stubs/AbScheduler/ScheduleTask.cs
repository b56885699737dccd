// Stand-in for the maker's AbScheduler library (not in this tree): a task of the Windows Task Scheduler that starts a
// program. The Task Scheduler is not here, so the tasks are kept in AbScheduler/ScheduledTasks.json under the local
// application data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using TaskScheduler;

namespace AbScheduler
{
    [DataContract]
    public class ScheduleTask
    {
        private static readonly object StoreLock = new object();

        private static string StoreFile { get; } = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AbScheduler", "ScheduledTasks.json");

        public ScheduleTask(string path, string name, string arguments)
        {
            Path = path;
            Name = name;
            Arguments = arguments;
        }

        [DataMember] public string Path { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public string Arguments { get; private set; }

        /// <summary>
        /// True for a task that runs when the user logs on; else Trigger says when it runs.
        /// </summary>
        [DataMember] public bool AtLogon { get; private set; }
        [DataMember] public Trigger Trigger { get; private set; }

        /// <summary>
        /// Registers the task to run at logon, replacing a task of the same name.
        /// </summary>
        public void CreateLogonTask()
        {
            AtLogon = true;
            Trigger = null;
            Register();
        }

        /// <summary>
        /// Registers the task to run on trigger, replacing a task of the same name.
        /// </summary>
        public void CreateTask(Trigger trigger)
        {
            AtLogon = false;
            Trigger = trigger;
            Register();
        }

        /// <summary>
        /// Removes the task of this name; nothing happens when there is none.
        /// </summary>
        public static void RemoveJobFromScheduler(string name)
        {
            lock (StoreLock)
            {
                var tasks = Load();
                if (tasks.RemoveAll(task => task.Name == name) > 0)
                    Save(tasks);
            }
        }

        private void Register()
        {
            lock (StoreLock)
            {
                var tasks = Load();
                tasks.RemoveAll(task => task.Name == Name);
                tasks.Add(this);
                Save(tasks);
            }
        }

        private static List<ScheduleTask> Load()
        {
            if (!File.Exists(StoreFile))
                return new List<ScheduleTask>();
            using (var stream = File.OpenRead(StoreFile))
            {
                return (List<ScheduleTask>)new DataContractJsonSerializer(typeof(List<ScheduleTask>)).ReadObject(stream);
            }
        }

        private static void Save(List<ScheduleTask> tasks)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(StoreFile));
            using (var stream = File.Create(StoreFile))
            {
                new DataContractJsonSerializer(typeof(List<ScheduleTask>)).WriteObject(stream, tasks);
            }
        }
    }
}
