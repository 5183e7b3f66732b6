/*
 * Gives log readers and writers for a chosen logging method, using one XML editor and one SQLite
 * editor created over a protected folder. Both GetReader and GetWriter use the same selection, so
 * a reader and writer for one method are the same editor object.
 */
using System;
using ConfigurationReaders;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Files
{
    /// <summary>
    /// An ILogsAccess implementation.
    /// </summary>
    public class LogsAccess : ILogsAccess
    {
        private readonly XmlLogEditor xmlLogEditor;
        private readonly SQLiteLogEditor sqliteLogEditor;

        #region Constructors

        /// <summary>
        /// Creates a new LogsAccess object with XML and SQLite log editors over the given protected folder.
        /// </summary>
        /// <param name="protectedFolder">Protected folder where the log resides.</param>
        public LogsAccess(IProtectedFolder protectedFolder, ILog log)
        {
            xmlLogEditor = new XmlLogEditor(protectedFolder);
            // Only the SQLite editor takes the log.
            sqliteLogEditor = new SQLiteLogEditor(protectedFolder, log);
        }

        #endregion Constructors

        private XmlLogEditor XmlLogEditor => xmlLogEditor;
        private SQLiteLogEditor SQLiteLogEditor => sqliteLogEditor;

        public ILogReader GetReader(LoggingMethod method)
        {
            return GetWriterReader(method);
        }

        public ILogWriter GetWriter(LoggingMethod method)
        {
            return GetWriterReader(method);
        }

        private ILogEditor GetWriterReader(LoggingMethod method)
        {
            // Any logging method other than SQLite or Xml throws NotSupportedException, for
            // reading and for writing alike.
            return method switch
            {
                LoggingMethod.SQLite => SQLiteLogEditor,
                LoggingMethod.Xml => XmlLogEditor,
                _ => throw new NotSupportedException($"The {method} logging method is not supported.")
            };
        }
    }
}
