/*
 * Wraps a log console type, a security log and a caller-supplied callback as an
 * ILogsConsoleConfiguration; audit entries are not kept here but handed straight to that callback.
 */
using System;
using NormeRex.Security.Data.Interfaces;

namespace App.Archiving
{
    internal class AuditLogConfiguration : ILogsConsoleConfiguration
    {
        private readonly Action<string, string> _addEntry;
        private readonly LogConsoleType _type;
        private readonly ISecurityLog _log;

        public AuditLogConfiguration(LogConsoleType type, ISecurityLog log, Action<string, string> addEntry)
        {
            // The callback and the log both throw ArgumentNullException when null, so
            // AddAuditEntry and Log can rely on them.
            _addEntry = addEntry ?? throw new ArgumentNullException(nameof(addEntry));
            _type = type;
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public LogConsoleType ConsoleType => _type;

        public ISecurityLog Log => _log;

        /// <summary>
        /// Forwards the entry type and text unchanged to the callback given at construction.
        /// </summary>
        public void AddAuditEntry(string type, string entry)
        {
            _addEntry(type, entry);
        }
    }
}
