/*
 * Saves and loads values of any type as XML files using XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;

namespace App.Certification
{
	internal static class XmlFile
	{
		public static void SaveXml<T>(T value, string filePath)
		{
			var serializer = new XmlSerializer(typeof(T));
			// FileMode.Create overwrites any existing file, truncating it first.
			using (var fileStream = new FileStream(filePath, FileMode.Create))
			{
				serializer.Serialize(fileStream, value);
			}
		}

		public static T LoadXml<T>(string filePath)
		{
			var serializer = new XmlSerializer(typeof(T));
			// FileShare.Read lets other readers open the file meanwhile but blocks writers while
			// it is deserialized.
			using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return (T) serializer.Deserialize(fs);
			}
		}
	}
}
