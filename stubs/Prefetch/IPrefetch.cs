// Stand-in for a Windows prefetch file reader (not served here): what one prefetch file records of a program's runs.
using System;
using System.Collections.Generic;

namespace Prefetch
{
    public interface IPrefetch
    {
        /// <summary>
        /// The prefetch file that was read.
        /// </summary>
        string SourceFilename { get; }

        /// <summary>
        /// The files the program loaded, as device paths.
        /// </summary>
        List<string> Filenames { get; }

        /// <summary>
        /// The recorded start times, newest first.
        /// </summary>
        List<DateTimeOffset> LastRunTimes { get; }

        int RunCount { get; }
    }
}
