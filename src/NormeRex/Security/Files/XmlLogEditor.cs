/*
 * Stores login logs and audit trails as XML inside a protected folder, with a master file that
 * indexes the individual entry files. Writing deletes the previous master and every file with the
 * log kind's extension, serializes the log to one GUID-named file holding only the root's child
 * elements, then writes a master listing that file with checksums. Reading deserializes the
 * master, concatenates the listed files, wraps them in a root element named after the log type and
 * deserializes the result. Writes and deletes run through the protected folder's Execute; reads go
 * through its Deserialize and ReadText.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using ConfigurationReaders;

using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Models;

using JetBrains.Annotations;

namespace NormeRex.Security.Files
{
  using AuditTrail = NormeRex.Security.Data.Models.AuditTrail;
  using LoginLog = NormeRex.Security.Data.Models.LoginLog;
    [Serializable]
    internal class XmlLogEditor : ILogEditor,
        ILogReader, ILogWriter
    {
        #region fields

        /// <summary>
        /// Each constant is the extension given to one log kind's entry files and recorded in its
        /// master; deletion removes every file with that extension, so login and audit entries can
        /// share one folder without deleting each other's.
        /// </summary>
        private const string cLogInFileName = "login";
        private const string cAuditTrailName = "audit";

        #endregion fields

        #region Constructor

        public XmlLogEditor([NotNull] IProtectedFolder protectedFolder)
        {
            // Rejects a null folder up front, since every read, write and delete path goes through
            // it.
            ProtectedFolder = protectedFolder ?? throw new ArgumentNullException(nameof(protectedFolder));
        }

        #endregion Constructor

        #region privaet properties

        private IProtectedFolder ProtectedFolder { get; }

        /// <summary>
        /// Read from the protected folder on every access rather than cached; all master and entry
        /// file paths are combined with it.
        /// </summary>
        private string FolderPath
        {
            get
            {
                return ProtectedFolder.Folder.Path;
            }
        }

        #endregion private properties

        /// <summary>
        /// Wraps the entries gathered from the master named by sourceFileName in a new LoginLog;
        /// nothing else on the model is set.
        /// </summary>
        public LoginLog ExportLoginLogs(string sourceFileName)
        {
            return new LoginLog
            {
                Operation = GetLogsFromDirectory<LoginLog, LoginLogOperation>(log => log.Operation, sourceFileName)
            };
        }

        public AuditTrail ExportAuditTrail(string sourceFileName)
        {
            return new AuditTrail
            {
                Entry = GetLogsFromDirectory<AuditTrail, AuditTrailEntry>(log => log.Entry, sourceFileName)
            };
        }

        /// <summary>
        /// Gets the Log files from the given path and then deserialize them to a list of generic T
        /// convert them to an array of T to then finally be returned to the calling function
        /// so that it can create the display log or complete record audit trail for export
        /// </summary>
        /// <typeparam name="TLog"></typeparam>
        /// <typeparam name="TEntry"></typeparam>
        /// <param name="selector"></param>
        /// <param name="sourceFileName"></param>
        /// <returns></returns>
        private TEntry[] GetLogsFromDirectory<TLog, TEntry>(Func<TLog, TEntry[]> selector, string sourceFileName)
        {
            // The master file name is taken relative to the protected folder, so a sourceFileName
            // of master.xml resolves to FolderPath combined with master.xml.
            var LogMasterFile = Path.Combine(FolderPath, sourceFileName);
            var masterFile = ProtectedFolder.Deserialize<LogMaster>(LogMasterFile);
            var xmlString = new StringBuilder();
            // Entry files hold only the child elements of a serialized log, so their text is
            // wrapped in an element named after TLog, the root name XmlSerializer expects by
            // default, e.g. <AuditTrail>...</AuditTrail>.
            xmlString.AppendLine("<" + typeof(TLog).Name + ">");
            // A missing master, or one without entries, still yields the empty wrapper, which is
            // then deserialized and passed to selector.
            if (masterFile?.Log != null)
            {
                foreach (var x in masterFile.Log)
                {
                    // Each entry file name is rebuilt as its recorded name plus the master's
                    // extension, e.g. a GUID name with extension login gives <guid>.login.
                    var file = Path.Combine(FolderPath, x.Name + "." + masterFile.Extension);
                    xmlString.AppendLine(ProtectedFolder.ReadText(file));
                }
            }
            xmlString.AppendLine("</" + typeof(TLog).Name + ">");

            return selector(DeserializeXml<TLog>(xmlString.ToString()));
        }

        /// <summary>
        /// Returns default for null, empty or whitespace input without building a serializer; with
        /// ignore set, any deserialization exception also yields default instead of propagating.
        /// </summary>
        public static T DeserializeXml<T>(string xml, bool ignore = false)
        {
            if (String.IsNullOrWhiteSpace(xml))
            {
                return default(T);
            }
            StringReader xmlreader = null;
            try
            {
                xmlreader = new StringReader(xml);
                var ser = new XmlSerializer(typeof(T));
                return (T)ser.Deserialize(xmlreader);
            }
            catch (Exception)
            {
                if (ignore)
                {
                    return default(T);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // The reader is closed whether deserialization succeeds or throws.
                if (xmlreader != null)
                {
                    xmlreader.Close();
                }
            }
        }

        public void WriteLoginLogs(LoginLog log, string targetFileName)
        {
            // The write runs inside the protected folder's Execute, with login as the extension of
            // the entry file.
            ProtectedFolder.Execute(() => WriteLogs(log, targetFileName, cLogInFileName));
        }

        public void WriteAuditTrail(AuditTrail log, string targetFileName)
        {
            ProtectedFolder.Execute(() => WriteLogs(log, targetFileName, cAuditTrailName));
        }

        private void WriteLogs<TLog>(TLog log, string targetFileName, string fileName)
        {
            // Old files are removed first, because the delete by extension would otherwise also
            // remove the entry file created below.
            DeleteLogs(targetFileName, fileName);
            var logMaster = new LogMaster()
            {
                Extension = fileName
            };
            // Format D gives a hyphenated GUID, so each write produces a new, unique entry file
            // name.
            var encounterFileName = Guid.NewGuid().ToString("D");
            var logFileName = @Path.Combine(FolderPath, String.Concat(encounterFileName, ".", logMaster.Extension));
            WriteLog(log, logFileName);
            // The checksum covers the entry file's text as read back from disk after WriteLog has
            // written it.
            var checksum = HashOps.CreateStringHash(File.ReadAllText(logFileName));
            logMaster.Log = new[] { new LogMasterLog() { Name = encounterFileName, Checksum = checksum } };
            // The master checksum hashes the concatenated entry names; with the single entry
            // written here that is just the GUID string.
            var masterCheckSum = HashOps.CreateStringHash(String.Join("", logMaster.Log.Select(x => x.Name)));
            logMaster.MasterChecksum = masterCheckSum;
            logMaster.NewestLogFileCreated = DateTime.Now;

            // FileMode.Create overwrites any master of that name, and FileShare.None blocks other
            // access while it is written.
            using (var file = File.Open(@Path.Combine(FolderPath, targetFileName), System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                var ser = new XmlSerializer(typeof(LogMaster));
                ser.Serialize(file, logMaster);
            }
        }

        private void WriteLog<TLog>(TLog log, string targetFileName)
        {
            // UTF-16 is used both while serializing and for the final file, and the declaration is
            // omitted because only fragments are stored.
            var writerSettings = new XmlWriterSettings()
            {
                Encoding = Encoding.Unicode,
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Document,
                NewLineChars = Environment.NewLine,
                Indent = true,
                NewLineHandling = NewLineHandling.Replace,
                CloseOutput = true,
            };
            var ser = new XmlSerializer(typeof(TLog));
            using (var memStream = new MemoryStream())
            {
                using (var xmlWriter = XmlWriter.Create(memStream, writerSettings))
                {
                    ser.Serialize(xmlWriter, log);
                    xmlWriter.Flush();
                    // The stream is rewound so XmlDocument.Load reads the serialized output from
                    // its start.
                    var retValue = memStream.Seek(0, SeekOrigin.Begin);
                    // Create the XmlDocument.  
                    XmlDocument doc = new XmlDocument();
                    doc.Load(memStream);
                    // Only the inner XML of the root element is written, so the file holds the
                    // children without the root; GetLogsFromDirectory adds a root back when
                    // reading.
                    File.WriteAllText(targetFileName, doc.DocumentElement?.InnerXml, Encoding.Unicode);
                }
            }
        }

        public void DeleteLoginLog(string targetFileName)
        {
            // Removes the master named by targetFileName and every .login file in the folder,
            // whether or not the master lists it.
            ProtectedFolder.Execute(() => DeleteLogs(targetFileName, cLogInFileName));
        }

        public void DeleteAuditTrail(string targetFileName)
        {
            ProtectedFolder.Execute(() => DeleteLogs(targetFileName, cAuditTrailName));
        }

        private void DeleteLogs(string targetFileName, string fileName)
        {
            // The master goes first, then the entry files matched by extension.
            DeleteMasterLogFile(@Path.Combine(FolderPath, targetFileName));
            DeleteLogFiles(fileName);
        }

        private void DeleteMasterLogFile(string fileName)
        {
            // A missing master is skipped without error.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Used to delete files from specified path before new logs are exported
        /// </summary>
        private void DeleteLogFiles(string extension)
        {
            // Directory.GetFiles searches only the top level of the folder here, so files with the
            // extension in subfolders are left in place.
            var existingFiles = Directory.GetFiles(FolderPath, "*." + extension);
            for (var i = 0; i < existingFiles.Length; i++)
            {
                File.Delete(existingFiles[i]);
            }
        }
    }
}
