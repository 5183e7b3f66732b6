/*
 * Declares reading login logs and audit trails back into their data-model objects, each located by
 * the name of a source file.
 */
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Files
{
  using AuditTrail = NormeRex.Security.Data.Models.AuditTrail;
  using LoginLog = NormeRex.Security.Data.Models.LoginLog;
    public interface ILogReader
    {
        LoginLog ExportLoginLogs(string sourceFileName);
        AuditTrail ExportAuditTrail(string sourceFileName);
    }
}
