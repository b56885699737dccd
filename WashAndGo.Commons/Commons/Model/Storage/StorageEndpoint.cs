using AbLog.Commons.Interfaces;
using System;
using System.IO;
using System.Text.Json;

namespace WashAndGo.Commons.Model.Storage
{
    /// <summary>
    /// Reads and writes one object as a JSON file in the given folder.
    /// </summary>
    public class StorageEndpoint<T> where T : new()
    {
        private readonly IAbLog _log;
        private readonly string _filePath;

        public StorageEndpoint(IAbLog log, string folder, string file)
        {
            _log = log;
            _filePath = Path.Combine(folder, file);
        }

        /// <summary>
        /// A missing or unreadable file gives a new T, or null when newIfMissing is false.
        /// </summary>
        public T Read(bool newIfMissing = true)
        {
            try
            {
                if (File.Exists(_filePath))
                {
                    return JsonSerializer.Deserialize<T>(File.ReadAllText(_filePath));
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while reading " + _filePath, e);
            }

            return newIfMissing ? new T() : default(T);
        }

        public void Write(T value)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                File.WriteAllText(_filePath, JsonSerializer.Serialize(value, new JsonSerializerOptions { WriteIndented = true }));
            }
            catch (Exception e)
            {
                _log?.Error("Error while writing " + _filePath, e);
            }
        }
    }
}
