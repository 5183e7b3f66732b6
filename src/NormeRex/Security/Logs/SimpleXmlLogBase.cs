/*
 * Stores security log entries as XML fragments spread over rotated log files and presents them as
 * one XML document. Each public operation holds the shared access guard, then opens a LogRotator
 * from the master service. Appends go to the current file, while reads concatenate every file's
 * raw text under a single root element. Filtering and deletion parse that merged output back
 * through the subclass's Deserialize and rewrite the records that remain. Subclasses supply the
 * file extension, the parser and the conversion to exportable records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using App;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Logs
{
    public abstract class SimpleXmlLogBase : IDisposable
    {
        private readonly SharedFileAccess access;
        private readonly string rootTagName;
        private readonly LogMasterService masterFile;
        private readonly ILog log;

        private bool isDisposed;

        /// <summary>
        /// The access guard is built from the Log property, which reads the logger field, so the
        /// logger must be resolved before the guard is created.
        /// </summary>
        protected SimpleXmlLogBase(IDependencyContainer container, string rootTagName)
        {
            masterFile = container.Resolve<LogMasterService>();
            log = container.Resolve<ILog>();

            this.rootTagName = rootTagName;
            this.access = new SharedFileAccess(Log, rootTagName);
        }

        ~SimpleXmlLogBase() 
        {
            Dispose(false);
        }

        protected abstract string Extension { get; }

        protected abstract IHasLogRecords Deserialize(Stream stream);

        protected abstract IExportableLogRecord GetExportableRecord(ILogRecord record);

        protected abstract IExportable GetExportableHeader();

        private SharedFileAccess Access
        {
            get { return access; }
        }

        private string RootTagName
        {
            get { return rootTagName; }
        }

        private LogMasterService MasterFile
        {
            get { return masterFile; }
        }

        private ILog Log
        {
            get { return log; }
        }

        public void Initialise(string masterFileName, LogFileInitFrequency fileInitFrequency)
        {
            Log.Debug($"{this.GetType()}.{nameof(Initialise)}({masterFileName},{fileInitFrequency})", null);

            // Initialisation holds the access guard, like every other file operation in this
            // class.
            using (Access.AcquireAccess())
                MasterFile.Initialize(masterFileName, this.Extension, fileInitFrequency);
        }

        public void ExportLogAsXml(string filePath)
        {
            using (Access.AcquireAccess())
                try
                {
                    ExportSuccessfulLogRecords(filePath);
                }
                catch (InconsistentLogConfigurationException)
                {
                    // Configuration errors pass through unchanged, while any other failure is
                    // wrapped with the original kept as the inner exception.
                    throw;
                }
                catch (Exception x)
                {
                    throw new InvalidOperationException($"Export operation failed.", x);
                }
        }

        private void ExportSuccessfulLogRecords(string filePath)
        {
            // FileMode.Create truncates any existing file at filePath before the merged log is
            // written.
            using (var stream = File.Open(filePath, FileMode.Create, FileAccess.Write))
                using (var collection = MasterFile.CreateWriter())
                    Export(collection, stream);
        }

        private void Export(LogRotator collection, Stream stream)
        {
            var settings = GetDefaultXmlSettings();

            using (var writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(RootTagName);
                // Each file's text is copied verbatim with WriteRaw, so every fragment must
                // already be well-formed XML for Deserialize to parse the result.
                writer.WriteRaw(settings.NewLineChars);

                foreach (var pair in collection.EnumerateLogFiles())
                    writer.WriteRaw(pair.ReadText());

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// CloseOutput is false so the caller keeps ownership of the stream, which lets GetRecords
        /// rewind its MemoryStream after Export returns. Output is UTF-16, and newlines inside text
        /// are written as character entities.
        /// </summary>
        private static XmlWriterSettings GetDefaultXmlSettings()
        {
            return new XmlWriterSettings
            {
                Indent = true,
                Encoding = System.Text.Encoding.Unicode,
                ConformanceLevel = ConformanceLevel.Document,
                CloseOutput = false,
                NewLineHandling = NewLineHandling.Entitize,
                WriteEndDocumentOnClose = true
            };
        }

        public IExportableRecordCollection EnumerateRecords(LogRecordFilter filter)
        {
            // GetRecords reads the records into an array while the guard and rotator are held. The
            // filter and projection are deferred and run on that snapshot only when the caller
            // enumerates the result.
            using (Access.AcquireAccess())
                using (var collection = MasterFile.CreateWriter())
                    return new RecordCollection(
                        GetExportableHeader(),
                        GetRecords(collection)
                            .Where(record => filter(record))
                            .Select(GetExportableRecord)
                    );
        }

        public void DeleteRecords(LogRecordFilter filter)
        {
            using (Access.AcquireAccess())
                using (var collection = MasterFile.CreateWriter())
                {
                    // Records that the filter rejects are the ones kept, and ToArray materialises
                    // them before the files are cleared. For example, with five records of which
                    // two match, three are written back to the current file in their original
                    // order.
                    var records = GetRecords(collection).Where(record => !(filter(record))).Select(GetExportableRecord).ToArray();
                    collection.ClearLogFiles();
                    var file = collection.GetCurrentLogFile();
                    foreach (var record in records)
                        file.Append(record.ToXML());
                }
        }

        /// <summary>
        /// Records are recovered by exporting the merged XML into memory, rewinding the stream to
        /// its start and handing it to the subclass's Deserialize.
        /// </summary>
        private IReadOnlyList<ILogRecord> GetRecords(LogRotator collection)
        {
            using (var stream = new MemoryStream())
            {
                Export(collection, stream);
                stream.Seek(0L, SeekOrigin.Begin);
                return Deserialize(stream).LogOperations.ToArray();
            }
        }

        public void DeleteAll()
        {
            using (Access.AcquireAccess())
                using (var collection = MasterFile.CreateWriter())
                    collection.ClearLogFiles();
        }

        protected void QueueAddLogEntry(string entry)
        {
            using (Access.AcquireAccess())
                using (var collection = MasterFile.CreateWriter())
                    collection.GetCurrentLogFile().Append(entry);
        }

        /// <summary>
        /// Only null and empty names are rejected, so a name made only of whitespace passes.
        /// </summary>
        protected void ValidateUser(string userName)
        {
            if (String.IsNullOrEmpty(userName))
                throw new ArgumentException($"The user name must be specified.");
        }

        void Dispose(bool isDisposing)
        {
            // The flag makes repeated calls return early, so the guard is disposed only once,
            // whether the call comes from Dispose or from the finalizer.
            if (isDisposed)
                return;

            Log.Debug($"Security logger ({this.GetType()}) is being disposed (disposing: {isDisposing}).", null);

            this.Access.Dispose();
            this.isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
