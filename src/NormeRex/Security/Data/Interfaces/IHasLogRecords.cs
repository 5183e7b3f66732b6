using System.Collections.Generic;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Defines way to enumerate contained records
    /// </summary>
    public interface IHasLogRecords
    {
        /// <summary>
        /// Records held by this object, enumerated in stored order.
        /// </summary>
        IEnumerable<ILogRecord> LogOperations { get; }
    }
}
