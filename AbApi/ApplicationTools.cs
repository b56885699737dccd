/*
 * Lists the keys of the entry assembly's compiled resource bundle, the manifest resource named
 * after the assembly plus ".g.resources", by reading it with a ResourceReader.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace AbApi
{
    public class ApplicationTools
    {
        /// <summary>
        /// Gets names of internal resources inside the entry assembly
        /// http://msdn.microsoft.com/en-us/library/system.resources.resourcemanager.aspx
        /// </summary>
        public static string[] GetResourceNames(string differentProject=null)
        {
            var assembly = Assembly.GetEntryAssembly();
            string resName = assembly.GetName().Name + ".g.resources";

            using (var stream = assembly.GetManifestResourceStream(resName))
            using (var reader = new System.Resources.ResourceReader(stream))
            {
                // Each entry is a key/value pair. Only its key is kept, cast to string.
                return
                    reader
                    .Cast<DictionaryEntry>()
                    .Select(entry => (string)entry.Key)
                    .ToArray();
            }
        }
    }
}
