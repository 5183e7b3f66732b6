/*
 * Selects which log a console shows: audit trail or login log.
 */
namespace NormeRex.Security.Data.Interfaces
{
    public enum LogConsoleType
    {
        AuditTrail,
        LoginLog
    }
}
