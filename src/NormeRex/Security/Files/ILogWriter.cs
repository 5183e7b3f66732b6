/*
 * Declares writing and deleting login logs and audit trails, each addressed by a target file name,
 * with a separate method pair per log kind.
 */
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Files
{
  using AuditTrail = NormeRex.Security.Data.Models.AuditTrail;
  using LoginLog = NormeRex.Security.Data.Models.LoginLog;
    public interface ILogWriter
    {
        void WriteLoginLogs(LoginLog log, string targetFileName);
        void WriteAuditTrail(AuditTrail log, string targetFileName);
        void DeleteLoginLog(string targetFileName);
        void DeleteAuditTrail(string targetFileName);
    }
}
