using System;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface to a single generic log record
    /// </summary>
    public interface ILogRecord
    {
        /// <summary>
        /// Date and time are exposed separately, so filters may compare either part.
        /// </summary>
        DateTime Date { get; }

        /// <summary>
        /// Time of the record; pair it with Date for the full timestamp.
        /// </summary>
        DateTime Time { get; }

        /// <summary>
        /// Settable so the displayed name can be changed after the record is created.
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Read-only; the id identifies the user even if UserName changes.
        /// </summary>
        string UserId { get; }
    }
}
