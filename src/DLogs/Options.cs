using System.Diagnostics;
using System.Web.Configuration;

namespace DLogs
{   
    /// <summary>
    /// None is 0, so an unset LogLevel means logging is disabled.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Logging disabled.
        /// </summary>
        None,
        /// <summary>
        /// Log only error messages.
        /// </summary>
        Error,
        /// <summary>
        /// Log only warning messages.
        /// </summary>
        Warning,
        /// <summary>
        /// Log only informational messages.
        /// </summary>
        Information,
        /// <summary>
        /// Log only failed audit messages.
        /// </summary>
        FailureAudit,
        /// <summary>
        /// Log only successful audit messages.
        /// </summary>
        SuccessAudit,
        /// <summary>
        /// Log all messages, ignoring their level.
        /// </summary>
        All
    }

    /// <summary>
    /// Production is 0, so it is the default for an unset value.
    /// </summary>
    public enum InformationDetail
    {
        Production,
        Support,
        Test,
        Debug
    }
}
