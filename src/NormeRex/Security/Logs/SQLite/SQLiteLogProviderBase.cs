using System;
using System.IO;
using System.Linq;
using System.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using SQLite;

namespace NormeRex.Security.Logs.SQLite
{
    /// <summary>
    /// Base of the security logs kept in an SQLite database: one database file a log (the file the
    /// configuration names for it), one table of records. Every operation runs under one lock.
    /// </summary>
    public abstract class SQLiteLogProviderBase<T> : IDisposable where T : LogRecordBase, IExportableLogRecord, new()
    {
        private readonly ILog log;
        private readonly object access = new object();
        private SQLiteConnection connection;

        protected SQLiteLogProviderBase(IDependencyContainer container)
        {
            log = container.Resolve<ILog>();
        }

        /// <summary> Name of the root element of the exported XML. </summary>
        protected abstract string RootNodeName { get; }

        protected abstract IExportable GetExportableHeader();

        protected ILog Log
        {
            get { return log; }
        }

        private SQLiteConnection Connection
        {
            get
            {
                if (connection == null)
                    throw new InvalidOperationException($"{GetType().Name} is not initialised.");
                return connection;
            }
        }

        /// <summary>
        /// Opens (or creates) the database file. All records stay in this one file, so the file init
        /// frequency, which splits the XML logs into files, does not apply here.
        /// </summary>
        public void Initialise(string masterFileName, LogFileInitFrequency fileInitFrequency)
        {
            Log.Debug($"{GetType()}.{nameof(Initialise)}({masterFileName},{fileInitFrequency})");

            lock (access)
            {
                connection?.Dispose();
                connection = new SQLiteConnection(masterFileName);
                connection.CreateTable<T>();
            }
        }

        protected void InsertRecord(T record)
        {
            lock (access)
                Connection.Insert(record);
        }

        private T[] ReadRecords()
        {
            lock (access)
                return Connection.Table<T>().ToArray().OrderBy(record => record.Time).ToArray();
        }

        public void ExportLogAsXml(string filePath)
        {
            var records = ReadRecords();
            var settings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = System.Text.Encoding.Unicode,
                ConformanceLevel = ConformanceLevel.Document
            };

            using (var stream = File.Open(filePath, FileMode.Create, FileAccess.Write))
            using (var writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(RootNodeName);
                foreach (var record in records)
                    writer.WriteRaw(record.ToXML());
                writer.WriteEndElement();
            }
        }

        public IExportableRecordCollection EnumerateRecords(LogRecordFilter filter)
        {
            return new RecordCollection(
                GetExportableHeader(),
                ReadRecords().Where(record => filter(record)).Cast<IExportableLogRecord>());
        }

        public void DeleteRecords(LogRecordFilter filter)
        {
            lock (access)
                foreach (var record in Connection.Table<T>().ToArray().Where(record => filter(record)))
                    Connection.Delete<T>(record.Id);
        }

        public void DeleteAll()
        {
            lock (access)
                Connection.DeleteAll<T>();
        }

        public void Dispose()
        {
            lock (access)
            {
                connection?.Dispose();
                connection = null;
            }
        }
    }
}
