/*
 * Declares report-type and status enums and a flags enum of cleaning modes; each mode is its own
 * bit, so modes combine, e.g. Express | Regular = 9.
 */
using System;

namespace WashAndGo.Api
{
    public enum ReportType
    {
        PDF, TEXT, NO_REPORT
    }

    public enum StatusType
    {
        NotStarted, Started, Done, Error, SpecialRequestPause
    }
}

namespace WashAndGo.Api.Model.Enums
{
    [Flags]
    public enum CleaningMode
    {
        Express = 1,
        Intensive = Express << 1, // 1 << 1 = 0000.0010 --> 2
        Radical = Express << 2, // 1 << 2 = 0000.0100 --> 4
        Regular = Express << 3, // 1 << 3 = 0000.1000 --> 8
        SmartClean = Express << 4, // 1 << 4 = 0001.0000 --> 16
    }
}
