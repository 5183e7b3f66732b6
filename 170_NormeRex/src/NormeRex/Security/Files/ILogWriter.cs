using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Files
{
    /// <summary>
    /// Each write replaces all existing records of that kind; each delete removes them.
    /// </summary>
    public interface ILogWriter
    {
        void WriteLoginLogs(LoginLog log, string targetFileName);
        void WriteAuditTrail(AuditTrail log, string targetFileName);
        void DeleteLoginLog(string targetFileName);
        void DeleteAuditTrail(string targetFileName);
    }
}
