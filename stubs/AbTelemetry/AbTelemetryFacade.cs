// Stand-in for the maker's AbTelemetry library: the telemetry host is not here, so local events are recorded in a file of the stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AbTelemetry
{
    public static class AbTelemetryFacade
    {
        private static readonly object Lock = new object();

        public static string EventFile { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AbTelemetry", "events.log");

        public static void AddLocalEventTelemetry(string category, string action, string label, double value,
            IDictionary<string, string> properties = null, bool nonInteractive = false)
        {
            var line = string.Join("\t", new[] { DateTime.UtcNow.ToString("o"), category, action, label, value.ToString(System.Globalization.CultureInfo.InvariantCulture), nonInteractive.ToString() }
                .Concat(properties?.Select(p => p.Key + "=" + p.Value) ?? Enumerable.Empty<string>()));
            lock (Lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(EventFile));
                File.AppendAllText(EventFile, line + Environment.NewLine);
            }
        }
    }
}
