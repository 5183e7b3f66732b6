/*
 * Reads logging settings from the system configuration. The logging method is found by matching
 * the configured login-log class name against the registered plugins. The two custom master file
 * names are copied over, with an empty string as the fallback.
 */
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Files;
using System;
using System.Linq;

namespace ConfigurationReaders
{
	internal class LogSettingsReader : IConfigurationReader
	{
		private readonly configuration madConfig;

		public LogSettingsReader(configuration madConfig)
		{
			this.madConfig = madConfig ?? throw new ArgumentNullException(nameof(madConfig));
		}

		private configuration MadConfig { get { return madConfig; } }

		public void Read(SecurityConfiguration configuration)
		{
			var method = ReadLoggingMethod();
			// If no plugin's class name matches, FirstOrDefault returns a default pair whose Key
			// is default(LoggingMethod), so Xml is used. A plugin whose key is that default value
			// also ends up as Xml.
			if (method == default(LoggingMethod))
				method = LoggingMethod.Xml;
			configuration.Logs.Method = method;
			configuration.Logs.CustomLoginLogMasterFileName = MadConfig.GetValueOrDefault("LogInLogXmlFilePath", string.Empty);
			configuration.Logs.CustomAuditTrailMasterFileName = MadConfig.GetValueOrDefault("AuditTrailXmlFilePath", string.Empty);
		}

		private LoggingMethod ReadLoggingMethod()
		{
			var moduleClassName = MadConfig.GetValueOrDefault("LogInLogClass", string.Empty);
			return SecuritySettings.LoginLoggingPlugins.FirstOrDefault(p => Str.Cmpi(p.Value.ClassName, moduleClassName)).Key;
		}
	}
}
