// Stand-in for the maker's AbAutostartManager library (not in this tree): a time trigger of a task.
using System;

namespace AbAutostartManager.Interface
{
    public interface ITimeTrigger
    {
        /// <summary>
        /// The first run after the given moment, or null when the trigger does not fire again.
        /// </summary>
        DateTime? GetNextRun(DateTime after);
    }
}
