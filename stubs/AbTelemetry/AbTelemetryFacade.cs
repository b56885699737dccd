// Stand-in for the maker's AbTelemetry library: the telemetry host is not here, so events are accepted and dropped.
using System.Collections.Generic;

namespace AbTelemetry
{
    public static class AbTelemetryFacade
    {
        public static void AddLocalEventTelemetry(string category, string action, string label, double value,
            IDictionary<string, string> properties = null, bool nonInteractive = false)
        {
        }
    }
}
