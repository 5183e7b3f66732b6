/*
 * Writes a security configuration to files in one pass. It runs the system, user, authorization
 * group and authorization definition writers in that order, all built on the same gateway, and
 * then writes the login log and audit trail through a writer chosen by the configured logging
 * method. The sub-writers are created once in the constructor and reused on every Write call.
 */
using ConfigurationReaders;
using JetBrains.Annotations;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Security.Files
{
  using Logs = NormeRex.Desktop.Security.Logs;
  public class ConfigurationFilesWriter
  {
    public ConfigurationFilesWriter(
      [NotNull] IConfigurationGateway gateway, 
      [NotNull] ILogsAccess logsAccess, 
      [NotNull] IWinUsers winUsers,
      [NotNull] IWindowsAccounts accounts,
      [NotNull] ILog log)
    {
      LogsAccess = logsAccess ?? throw new System.ArgumentNullException(nameof(logsAccess));
      // The gateway, accounts and winUsers are not checked here; a null for any of them throws
      // ArgumentNullException from the sub-writer constructors.
      SystemConfigurationWriter = new SystemConfigurationWriter(gateway);
      UsersConfigurationWriter = new UserConfigurationSynchronizer(gateway, accounts, winUsers);
      AuthorizationGroupsWriter = new AuthorizationGroupsWriter(gateway);
      AuthorizationDefinitionsWriter = new AuthorizationDefinitionsWriter(gateway);
      Log = log ?? throw new System.ArgumentNullException(nameof(log));
    }

    private ILogsAccess LogsAccess { get; }
    private ILog Log { get; }
    private SystemConfigurationWriter SystemConfigurationWriter { get; }
    private UserConfigurationSynchronizer UsersConfigurationWriter { get; }
    private AuthorizationGroupsWriter AuthorizationGroupsWriter { get; }
    private AuthorizationDefinitionsWriter AuthorizationDefinitionsWriter { get; }

    /// <summary>
    /// A null configuration throws ArgumentNullException from the first sub-writer before anything
    /// is written, but it is logged first.
    /// </summary>
    public void Write(SecurityConfiguration configuration)
    {
      Log.Debug($"{nameof(ConfigurationFilesWriter)}.{nameof(Write)}()");
      SystemConfigurationWriter.ReadConfiguration(configuration);
      UsersConfigurationWriter.ReadConfiguration(configuration);
      AuthorizationGroupsWriter.ReadConfiguration(configuration);
      AuthorizationDefinitionsWriter.ReadConfiguration(configuration);
      // The log file names come from the same GetLoginLogMaterFileName and
      // GetAuditTrailMaterFileName calls that the system model records as its log paths, so the
      // written logs and the configured paths match.
      WriteLogs(configuration.Logs);
    }

    private void WriteLogs(Logs logs)
    {
      Log.Debug($"{nameof(ConfigurationFilesWriter)}.{nameof(WriteLogs)}()");
      // One writer, chosen by the logging method, serves both logs; this is the same method that
      // selects the logging plugins in the system model.
      var logsWriter = LogsAccess.GetWriter(logs.Method);
      WriteLoginLog(logsWriter, logs);
      WriteAuditTrail(logsWriter, logs);
    }

    private void WriteAuditTrail(ILogWriter logFilesWriter, Logs logs)
    {
      var hasLogs = logs.HasAuditTrail();
      Log.Debug($"{nameof(ConfigurationFilesWriter)}.{nameof(WriteAuditTrail)}(hasLogs: {hasLogs})");
      if (!hasLogs)
        return;

      logFilesWriter.WriteAuditTrail(logs.AuditTrail, logs.GetAuditTrailMaterFileName());
    }

    private void WriteLoginLog(ILogWriter logFilesWriter, Logs logs)
    {
      var hasLogs = logs.HasLoginLogs();
      Log.Debug($"{nameof(ConfigurationFilesWriter)}.{nameof(WriteLoginLog)}(hasLogs: {hasLogs})");
      if (!hasLogs)
        return;

      logFilesWriter.WriteLoginLogs(logs.LoginLog, logs.GetLoginLogMaterFileName());
    }
  }
}
