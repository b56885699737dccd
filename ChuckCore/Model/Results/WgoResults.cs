using System;
using System.Collections.Generic;
using System.Linq;
using ChuckCore.Collections;

namespace ChuckCore.Model.Results
{
    /// <summary>
    /// The states of one search in named groups ("[BACKUP]", "[DELETE]", "[DELETABLE REG]" ...).
    /// The Get methods return new lists that callers may change.
    /// </summary>
    public class WgoResults
    {
        private readonly object _syncLock = new object();

        public WgoResults()
        {
            // Local time, taken when Search starts.
            CreationTime = DateTime.Now;
        }

        public DateTime CreationTime { get; }

        public List<StateGroup> Groups { get; } = new List<StateGroup>();

        public List<FileState> GetFileStates(string groupName) => GetStates<FileState>(groupName);

        public List<FileContentState> GetFileContentStates(string groupName) => GetStates<FileContentState>(groupName);

        public List<RegistryKeyState> GetRegistryStates(string groupName) => GetStates<RegistryKeyState>(groupName);

        public List<AbstractState> GetAllStatesForGroup(string groupName) => GetStates<AbstractState>(groupName);

        internal void Add(string groupName, AbstractState state)
        {
            StateGroup group;
            // The lock covers only finding or creating the group, so two threads never create the
            // same name twice. The add to States happens outside it.
            lock (_syncLock)
            {
                group = Groups.FirstOrDefault(element => element.Name == groupName);
                if (group == null)
                {
                    group = new StateGroup(groupName);
                    Groups.Add(group);
                }
            }

            group.States.Add(state);
        }

        private List<T> GetStates<T>(string groupName)
        {
            lock (_syncLock)
            {
                // Groups with the same name are merged, and an unknown name gives an empty list.
                return Groups.Where(group => group.Name == groupName).SelectMany(group => group.States.GetListOfType<T>()).ToList();
            }
        }
    }

    public class StateGroup
    {
        public StateGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public SynchronizedList<AbstractState> States { get; } = new SynchronizedList<AbstractState>(0);
    }
}
