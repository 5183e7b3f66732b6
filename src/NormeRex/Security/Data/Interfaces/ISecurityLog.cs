using System;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface for generic log to be stored in files and delivered to service console
    /// </summary>
    public interface ISecurityLog : IDisposable
    {
        /// <summary>
        /// Prepares log header and log files
        /// </summary>
        /// <param name="fileInitFrequency">Specifies when master file should be changed</param>
        void Initialise(string masterFileName, LogFileInitFrequency fileInitFrequency);

        /// <summary>
        /// Exports log using merged xml loghreads
        /// </summary>
        void ExportLogAsXml(string filePath);

        /// <summary>
        /// Enumerates log entries
        /// </summary>
        /// <param name="filter">Log entries filter</param>
        IExportableRecordCollection EnumerateRecords(LogRecordFilter filter);

        /// <summary>
        /// Deletes log entries
        /// </summary>
        /// <param name="filter">Log entries filter</param>
        void DeleteRecords(LogRecordFilter filter);

        /// <summary>
        /// Deletes all log entries
        /// </summary>
        void DeleteAll();
    }
}
