/*
 * Hands out a log reader and a log writer chosen by LoggingMethod.
 */
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Files
{
    public interface ILogsAccess
    {
        ILogReader GetReader(LoggingMethod method);
        ILogWriter GetWriter(LoggingMethod method);
    }
}
