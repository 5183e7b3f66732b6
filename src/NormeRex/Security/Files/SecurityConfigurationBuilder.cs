/*
 * Assembles a SecurityConfiguration from a configuration source, falling back to embedded defaults
 * wherever the source's gateway returns null. Build first resolves the system configuration and
 * user list into fields. It then creates the configuration with the registry's enabled flag and
 * runs a fixed sequence of readers, each writing its own part. The readers are produced lazily, so
 * each one is constructed only when the loop reaches it, after the fields it needs are set.
 * Extended data (authorisation files, signature files and log exports) is added only when
 * requested.
 */
using ConfigurationReaders;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using System;
using System.Collections.Generic;

namespace NormeRex.Security.Files
{
	public class SecurityConfigurationBuilder
	{
		private readonly ISecurityConfigurationSource configurationSource;
		private readonly IWinUsers winUsers;
		private readonly ILog log;
		/// <summary>
		/// This is created here rather than injected, so fallback data always comes from the
		/// embedded resources.
		/// </summary>
		private readonly IConfigurationReadonlyGateway defaultFiles = new EmbeddedConfigurationGateway();
		private configuration madConfig;
		private Users users;
		private SecurityConfiguration configuration;

		public SecurityConfigurationBuilder(ISecurityConfigurationSource configurationSource, IWinUsers winUsers, ILog log)
		{
			this.configurationSource = configurationSource ?? throw new ArgumentNullException(nameof(configurationSource));
			this.winUsers = winUsers ?? throw new ArgumentNullException(nameof(winUsers));
			this.log = log ?? throw new ArgumentNullException(nameof(log));
		}

		private IConfigurationReadonlyGateway SourceFiles { get { return ConfigurationSource.Gateway; } }
		private IRegistrySettings SourceRegistry { get { return ConfigurationSource.RegistrySettings; } }
		private ILogsAccess SourceLogPlugIns { get { return ConfigurationSource.LogsAccess; } }
		private IConfigurationReadonlyGateway DefaultFiles { get { return defaultFiles; } }
		private ISecurityConfigurationSource ConfigurationSource { get { return configurationSource; } }
		private IWinUsers WinUsers { get { return winUsers; } }
		private ILog Log { get { return log; } }
		private configuration MadConfig { get { return madConfig; } set { madConfig = value; } }
		private Users Users { get { return users; } set { users = value; } }
		private SecurityConfiguration Configuration { get { return configuration; } set { configuration = value; } }

		public SecurityConfiguration Build(bool importExtendedData)
		{
			Log.Debug($"{nameof(SecurityConfigurationBuilder)}.Build");
			// These must be set before the loop, because EnumerateReaders passes them to reader
			// constructors. LogSettingsReader and ExistingFilesConfigurationReader throw on null.
			MadConfig = GetMadConfiguration();
			Users = GetUsers();

			Configuration = new SecurityConfiguration() { Enable = SourceRegistry.IsEnabled };
			foreach (var reader in EnumerateReaders(importExtendedData))
				reader.Read(Configuration);
			return Configuration;
		}

		private IEnumerable<IConfigurationReader> EnumerateReaders(bool importExtendedData)
		{
			yield return new AssayDataFolderReader(SourceRegistry);
			yield return new RegistryPasswordsReader(SourceRegistry);
			yield return new AdministratorsReader(Users);
			yield return new AutologinReader(MadConfig, Users, SourceRegistry);
			yield return new ApprovedImportFolderReader(SourceRegistry);
			yield return new AuthenticationReader(MadConfig, Users, SourceRegistry, WinUsers);
			yield return new OptionsReader(MadConfig);
			yield return new ReportProtectionReader(SourceRegistry);
			yield return new DataCertificationReader(SourceRegistry);
			yield return new SignatureSettingsReader(SourceRegistry);
			// This must stay ahead of LogExportReader, which picks its log reader from the
			// Logs.Method set here.
			yield return new LogSettingsReader(MadConfig);
			// When importExtendedData is false, the sequence ends here and no authorisation,
			// signature or log data is read.
			if (!importExtendedData)
				yield break;
			yield return new ExistingFilesConfigurationReader(MadConfig, Users, SourceFiles, DefaultFiles);
			yield return new LogExportReader(SourceLogPlugIns);
		}

		private configuration GetMadConfiguration()
		{
			return SourceFiles.ReadSystemConfiguration() ?? DefaultFiles.ReadSystemConfiguration();
		}

		private Users GetUsers()
		{
			return SourceFiles.ReadUsersConfiguration() ?? DefaultFiles.ReadUsersConfiguration();
		}

		public Version GetConfigVersion()
		{
			// A missing or malformed value, such as null or "abc", gives 0.0, while "2.1" gives
			// 2.1.
			return Version.TryParse(SourceRegistry.ConfigVersion, out var version) ? version : new Version(0, 0);
		}
	}
}
