/*
 * Reads settings from a file as AppSettings via the generic base loader.
 */
using AbCommons.Models;

namespace WashFusion.Model
{
    public class AppSettings : BaseSettings
    {

        public static new AppSettings Load(string filePath)
        {
            return BaseSettings.Load<AppSettings>(filePath);
        }

    }
}
