// Stand-in for the maker's AbCommons library (not in this tree): settings kept as a JSON file.
using System.IO;
using System.Runtime.Serialization.Json;

namespace AbCommons.Models
{
    public class BaseSettings
    {
        public static T Load<T>(string filePath) where T : BaseSettings, new()
        {
            if (!File.Exists(filePath))
            {
                return new T();
            }
            using (var stream = File.OpenRead(filePath))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
