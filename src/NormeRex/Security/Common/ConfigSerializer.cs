/*
 * Reads and writes objects as XML files or strings with XmlSerializer, and writes collections as
 * CSV files. Each file path goes through GetStream, which opens the file and, if another process
 * holds it, waits for a FileSystemWatcher signal or a doubling timeout before trying again. A
 * missing file fails at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace NormeRex.Security.Common
{
    public static class ConfigSerializer
    {

        private const int MAX_RETRY_COUNT = 32;
        private const int MAX_RETRY_DELAY = 500;

        
        /// <summary>
        /// Deserializes an object from the file defined by file path
        /// </summary>
        /// <typeparam name="T">type of an object to be deserialized</typeparam>
        /// <param name="filePath">file to be read from including file extension,</param>
        public static T Deserialize<T>(string filePath)
        {
            // Opens read-only with FileShare.Read, so other readers can share the file but writers
            // are refused.
            using (var stream = GetStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(stream);
            }
        }

        public static void Serialize<T>(string filePath, T dataObject)
        {

            // The GetStream defaults apply: FileMode.Create creates or truncates the file, and
            // FileShare.None holds it exclusively while writing.
            using (var fileStream = GetStream(filePath))
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(fileStream, dataObject);
            }
        }

        public static string SerializeToString<T>(T dataToSerialize)
        {
            string serializedDataStr;

            //Memory Stream
            using (var stream = new MemoryStream())
            using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                //XmlWriter
                var writerSettings = new XmlWriterSettings()
                {
                    Indent = true,
                    ConformanceLevel = ConformanceLevel.Document,
                    NamespaceHandling = NamespaceHandling.OmitDuplicates
                };

                using (var writer = XmlWriter.Create(stream, writerSettings))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(writer, dataToSerialize);

                    // Flush moves the writer's buffered XML into the memory stream; without it the
                    // reader could see only part of the document.
                    writer.Flush();

                    // The writer leaves the position at the end, so the stream is rewound before
                    // the reader, made earlier on the same stream, reads all of it.
                    stream.Seek(0, SeekOrigin.Begin);
                    serializedDataStr = reader.ReadToEnd();
                }
            }

            return serializedDataStr;
        }
        

        public static void SerializeAsCsv<T>(string filePath, ICollection<T> dataObjectsList) where T : class, new()
        {
            using (var stream = GetStream(filePath))
            {
                var ser = new CsvSerializer<T>(isFirstRowHeader: true)
                {
                    Replacement = ";",
                    NewlineReplacement = ";",
                    UseLineNumbers = false
                };

                ser.Serialize(stream, dataObjectsList);
            }
        }

        #region Helper methods

        private static FileStream GetStream(string filePath,
            FileMode mode = FileMode.Create,
            FileAccess access = FileAccess.Write,
            FileShare share = FileShare.None)
        {
            // Retry trace: the first failure waits 500 ms, and later failures wait 1000, 2000 and
            // 4000 ms; the fifth failure finds retryCount at 4 and rethrows.
            int retryCount = 0;
            int mSecsWait = MAX_RETRY_DELAY;
            string fileName = filePath;
            // One AutoResetEvent serves every retry; a signal cuts the current wait short, and a
            // signal not yet consumed makes the next WaitOne return at once.
            var evt = new System.Threading.AutoResetEvent(false);

            string path = Path.GetDirectoryName(filePath);
            if (String.IsNullOrEmpty(path))
                path = Directory.GetCurrentDirectory();

            // For C:\cfg\a.xml the watcher covers C:\cfg with *.xml, and the handler then narrows
            // this to the exact path.
            string extension = "*" + Path.GetExtension(filePath);

            while (true)
            {
                try
                {
                    return File.Open(filePath, mode, access, share);
                }
                catch (FileNotFoundException)
                {
                    // FileNotFoundException derives from IOException, so this earlier catch makes
                    // a missing file fail immediately instead of being retried.
                    throw;
                }
                catch (IOException)
                {
                    if (retryCount > 3)
                        throw;

                    using (var fileWatcher = new FileSystemWatcher(path, extension) { EnableRaisingEvents = true })
                    {
                        fileWatcher.Changed += (sender, fileSystemEventArgs) =>
                        {
                            // Full paths are compared case-insensitively, so events for other
                            // files with the same extension are ignored.
                            if (!String.Equals(Path.GetFullPath(fileSystemEventArgs.FullPath),
                                        Path.GetFullPath(fileName),
                                        StringComparison.OrdinalIgnoreCase))
                                return;

                            if (fileSystemEventArgs.ChangeType != WatcherChangeTypes.Created &&
                                    fileSystemEventArgs.ChangeType !=WatcherChangeTypes.Changed)
                                return;
                            
                            evt.Set();
                        };

                        evt.WaitOne(mSecsWait);
                        mSecsWait = mSecsWait * 2;
                        retryCount = retryCount + 1;
                    }
                }
            }
        }

        #endregion
    }
}
