/*
 * Tells a log console which log to show and accepts audit entries.
 */
namespace NormeRex.Security.Data.Interfaces
{
    public interface ILogsConsoleConfiguration
    {
        LogConsoleType ConsoleType { get; }

        ISecurityLog Log { get; }

        void AddAuditEntry(string type, string entry);
    }
}
