using System;
using System.Collections.Generic;
using System.Linq;

namespace WashAndGo.Model
{
    /// <summary>
    /// What one Windows prefetch record tells about an executable: the folders it ran from, its
    /// last run and how often it ran.
    /// </summary>
    public class PrefetchFileInfo
    {
        public IReadOnlyList<string> ExecutableDirectories { get; }

        public DateTimeOffset LastRun { get; }

        public int RunCount { get; }

        /// <summary>
        /// The folders are read once here, so later lookups do not test the files again.
        /// </summary>
        public PrefetchFileInfo(IEnumerable<string> executableDirectories, DateTimeOffset lastRun, int runCount)
        {
            ExecutableDirectories = executableDirectories.ToList();
            LastRun = lastRun;
            RunCount = runCount;
        }
    }
}
