// Stand-in for the maker's AbCommons library (not in this tree): reads an object from a JSON text.
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace AbCommons.Helper
{
    public static class JsonExtensions
    {
        public static T JsonDeserializeFromString<T>(this string json)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
