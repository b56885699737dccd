// Stand-in for the maker's AbAutostartManager library (not in this tree): days of a weekly trigger.
using System;

namespace AbAutostartManager.Enum
{
    [Flags]
    public enum WeekDay
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }
}
