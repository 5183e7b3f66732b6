/*
 * Exports the audit trail and login log through the log reader chosen by the configuration's
 * logging method. Logs.Method must already be set when this runs.
 */
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Files;
using System;

namespace ConfigurationReaders
{
	internal class LogExportReader : IConfigurationReader
	{
		private readonly ILogsAccess logsAccess;

		public LogExportReader(ILogsAccess logsAccess)
		{
			this.logsAccess = logsAccess ?? throw new ArgumentNullException(nameof(logsAccess));
		}

		private ILogsAccess LogsAccess { get { return logsAccess; } }

		public void Read(SecurityConfiguration configuration)
		{
			var reader = LogsAccess.GetReader(configuration.Logs.Method);
			// If there is no reader for the method, both log fields keep the values they already
			// had.
			if (reader == null)
				return;
			configuration.Logs.AuditTrail = reader.ExportAuditTrail(configuration.Logs.GetAuditTrailMaterFileName());
			configuration.Logs.LoginLog = reader.ExportLoginLogs(configuration.Logs.GetLoginLogMaterFileName());
		}
	}
}
