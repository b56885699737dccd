/*
 * Converts objects to and from XML text with XmlSerializer, passing through an in-memory stream
 * and Encoding.Default for the byte-to-text step. Deserialize expects text produced the same way,
 * and the type passed must match the root element that Serialize wrote.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace WashAndGo.Api
{
    public static class SerializationHelper
    {
        public static String Serialize(Object o)
        {
            // The serializer is built from the runtime type, so a derived object is written with
            // its own members. A null argument throws here.
            XmlSerializer xmlSerializer = new XmlSerializer(o.GetType());
            MemoryStream memoryStream = new MemoryStream();
            xmlSerializer.Serialize(memoryStream, o);
            memoryStream.Position = 0;
            byte[] buffer = new byte[memoryStream.Length];
            memoryStream.Read(buffer, 0, buffer.Length);
            memoryStream.Close();
            return Encoding.Default.GetString(buffer);
        }

        public static Object Deserialize(Type type, String xml)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Uses the same Encoding.Default as Serialize so that the bytes fed to the serializer
            // match those it produced.
            byte[] buffer = Encoding.Default.GetBytes(xml);
            memoryStream.Write(buffer, 0, buffer.Length);
            memoryStream.Position = 0;
            XmlSerializer xmlSerializer = new XmlSerializer(type);
            Object o = xmlSerializer.Deserialize(memoryStream);
            memoryStream.Close();
            return o;
        }
    }
}
