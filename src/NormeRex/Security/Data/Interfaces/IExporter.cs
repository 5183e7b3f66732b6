using System.Collections.Generic;
using System.IO;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides functionality to export log record enumeration into xml or csv file
    /// </summary>
    public interface IExporter
    {
        /// <summary>
        /// Writes to the caller's stream; disposing the stream stays with the caller.
        /// </summary>
        void WriteXML(IEnumerable<IExportable> records, Stream writeableStream);

        /// <summary>
        /// Same records as XML export, one CSV line per record.
        /// </summary>
        void WriteCSV(IEnumerable<IExportable> records, Stream writeableStream);
    }
}
