// Stand-in for the maker's AbAutostartManager library (not in this tree): months of a monthly trigger.
using System;

namespace AbAutostartManager.Enum
{
    [Flags]
    public enum Month
    {
        January = 1,
        February = 2,
        March = 4,
        April = 8,
        May = 16,
        June = 32,
        July = 64,
        August = 128,
        September = 256,
        October = 512,
        November = 1024,
        December = 2048
    }
}
