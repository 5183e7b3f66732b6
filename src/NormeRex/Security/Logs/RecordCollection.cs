using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.Logs
{
    /// <summary>
    /// The records of a security log with the header of their columns; the records are taken
    /// at once, so the collection stays valid after the log's lock is released.
    /// </summary>
    public class RecordCollection : IExportableRecordCollection
    {
        private readonly IReadOnlyList<IExportableLogRecord> records;

        public RecordCollection(IExportable header, IEnumerable<IExportableLogRecord> records)
        {
            Header = header;
            this.records = records.ToArray();
        }

        public IExportable Header { get; }

        public int Count => records.Count;

        public IExportableLogRecord this[int index] => records[index];

        public IEnumerator<IExportableLogRecord> GetEnumerator() => records.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
