using System;
using System.IO;
using System.Xml.Serialization;

namespace Common.Helpers
{
    /// <summary>
    /// Reads and writes XML files that are kept read-only on disk, so they are not changed or
    /// deleted by accident. The read-only flag is lifted only while a file is written, or while
    /// an access handle is open.
    /// </summary>
    public static class ProtectedFileSerializer
    {
        /// <summary>
        /// The machine-wide folder of the protected security files.
        /// </summary>
        public static string ProtectedFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "NormeRex"); }
        }

        public static T Deserialize<T>(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Writes the file and leaves it read-only.
        /// </summary>
        public static void Serialize<T>(string filePath, T value)
        {
            using (CreateAccessHandle(filePath))
            using (var stream = File.Create(filePath))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }

            File.SetAttributes(filePath, File.GetAttributes(filePath) | FileAttributes.ReadOnly);
        }

        public static string ReadText(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        /// <summary>
        /// Lifts the read-only flag of the file until the handle is disposed, when it is set again
        /// if it was set and the file still exists.
        /// </summary>
        public static IDisposable CreateAccessHandle(string filePath)
        {
            return new AccessHandle(filePath);
        }

        private sealed class AccessHandle : IDisposable
        {
            private readonly string filePath;
            private readonly bool wasReadOnly;

            public AccessHandle(string filePath)
            {
                this.filePath = filePath;

                if (File.Exists(filePath))
                {
                    var attributes = File.GetAttributes(filePath);
                    wasReadOnly = (attributes & FileAttributes.ReadOnly) != 0;
                    if (wasReadOnly)
                    {
                        File.SetAttributes(filePath, attributes & ~FileAttributes.ReadOnly);
                    }
                }
            }

            public void Dispose()
            {
                if (wasReadOnly && File.Exists(filePath))
                {
                    File.SetAttributes(filePath, File.GetAttributes(filePath) | FileAttributes.ReadOnly);
                }
            }
        }
    }
}
