/*
 * Bundles the chosen ScanLocation, the source paths and the user's ExpertConfiguration for a scan;
 * the constructor stores its arguments unchanged.
 */
using FusionGlobal.Enums;

namespace FusionGlobal.Models
{
    public class FusionConfiguration
    {
        public FusionConfiguration(ScanLocation scanLocation, string[] sources, ExpertConfiguration userConfig)
        {
            ScanLocation = scanLocation;
            Sources = sources;
            UserConfig = userConfig;
        }
        public ExpertConfiguration UserConfig { get; set; }

        //Location which the user has chosen to scan
        public string[] Sources { get; set; }
        public ScanLocation ScanLocation { get; set; }
    }
}
