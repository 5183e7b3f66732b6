using System;
using System.IO;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Security.Helpers
{
    /// <summary>
    /// Reads XML settings files into typed objects through XmlSerializer; the serializer is built
    /// before the file check, so an unserializable T throws even for a missing file.
    /// </summary>
    public static class DataObjectSerializer
    {
        /// <summary>
        ///     Deserializes the XML document contained by the specified file into an object of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of object to deserialize.</typeparam>
        /// <param name="filePath">The path of the XML file containing an object to deserialize.</param>
        /// <returns>An object of type <typeparamref name="T" /> that contains the information in the XML file.</returns>
        /// <remarks>
        ///     Throws all exceptions to the caller when the requested file does not exist or exception was raised while
        ///     deserializing the XML file.
        /// </remarks>
        public static T DeserializeFile<T>(string filePath)
        {
            return DeserializeFile<T>(filePath, false);
        }

        /// <summary>
        ///     Deserializes the XML document contained by the specified file into an object of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of object to deserialize.</typeparam>
        /// <param name="filePath">The path of the XML file containing an object to deserialize.</param>
        /// <param name="suppressErrors">
        ///     if set to <c>True</c> will return a default value without raising in case of missing file or any exception during
        ///     deserialization.
        /// </param>
        /// <returns>An object of type <typeparamref name="T" /> that contains the information in the XML file.</returns>
        /// <remarks>
        ///     When <paramref name="suppressErrors" /> is set to <c>False</c>, method behaves as
        ///     <see cref="DeserializeFile{T}(System.String)" />
        /// </remarks>
        public static T DeserializeFile<T>(string filePath, bool suppressErrors)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            var serializer = new XmlSerializer(typeof(T));
            // A missing file yields default(T) even when suppressErrors is false, so the
            // single-argument overload does not throw for a missing file despite its remarks.
            if (!File.Exists(filePath))
                return default;

            StreamReader streamReader = null;
            try
            {
                // The second argument lets the reader detect the encoding from a byte order mark
                // instead of assuming UTF-8.
                streamReader = new StreamReader(filePath, true);
                return (T)serializer.Deserialize(streamReader);
            }
            catch (Exception)
            {
                // Any failure, including a bad cast or malformed XML, is swallowed here when
                // suppressErrors is true, so callers cannot tell a corrupt file from a missing
                // one.
                if (suppressErrors)
                    return default;
                throw;
            }
            finally
            {
                // Null-conditional because the StreamReader constructor itself can throw before
                // the reader is assigned.
                streamReader?.Close();
            }
        }
    }
}
