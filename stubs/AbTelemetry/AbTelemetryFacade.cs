// Stand-in for the maker's AbTelemetry library: the telemetry host is not here, so events are accepted and dropped.
namespace AbTelemetry
{
    public static class AbTelemetryFacade
    {
        public static void AddLocalEventTelemetry(string category, string action, string label, double value)
        {
        }
    }
}
