// Stand-in for the maker's AbCommons library (not in this tree): settings kept as a JSON file.
using System.IO;
using System.Text.Json;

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
            return JsonSerializer.Deserialize<T>(File.ReadAllText(filePath));
        }

        /// <summary>
        /// Writes every public property of the settings' own type; the folder is created when
        /// missing.
        /// </summary>
        public void Save(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonSerializer.Serialize(this, GetType(), new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
