using System.Collections.Generic;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Defines interface of log records container which provides way to enumarate over contained record
    /// </summary>
    public interface IExportableRecordCollection: IReadOnlyList<IExportableLogRecord>
    {
        /// <summary>
        /// Header record written before the entries when exporting.
        /// </summary>
        IExportable Header { get; }
    }
}
