using System;
using System.IO;
using System.Xml.Serialization;

namespace QuavaRia
{
    /// <summary>
    /// Reads objects back from their XML (XmlSerializer): from a file, or from a string.
    /// </summary>
    public static class XmlHelpers
    {
        public static T Deserialize<T>(string filePath)
        {
            using (var reader = new StreamReader(filePath))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static object DeserializeString(string xml, Type type)
        {
            using (var reader = new StringReader(xml))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
