/*
 * Fills the extended part of a security configuration from data that is already loaded. The system
 * configuration and user list are copied in as given. Authorisation groups, authorisation
 * definitions and signature definitions are each read from the existing gateway, and the default
 * gateway is used when it returns null. The constructor throws if any of its four inputs is null.
 */
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Files;
using System;

namespace ConfigurationReaders
{
	internal class ExistingFilesConfigurationReader : IConfigurationReader
	{
		private readonly configuration madConfig;
		private readonly Users users;
		private readonly IConfigurationReadonlyGateway existingFiles;
		private readonly IConfigurationReadonlyGateway defaultFiles;

		public ExistingFilesConfigurationReader(configuration madConfig, Users users, IConfigurationReadonlyGateway existingFiles, IConfigurationReadonlyGateway defaultFiles)
		{
			this.madConfig = madConfig ?? throw new ArgumentNullException(nameof(madConfig));
			this.users = users ?? throw new ArgumentNullException(nameof(users));
			this.existingFiles = existingFiles ?? throw new ArgumentNullException(nameof(existingFiles));
			this.defaultFiles = defaultFiles ?? throw new ArgumentNullException(nameof(defaultFiles));
		}

		private configuration MadConfig { get { return madConfig; } }
		private Users Users { get { return users; } }
		private IConfigurationReadonlyGateway ExistingFiles { get { return existingFiles; } }
		private IConfigurationReadonlyGateway DefaultFiles { get { return defaultFiles; } }

		public void Read(SecurityConfiguration configuration)
		{
			configuration.Extended.SystemConfiguration = MadConfig;
			configuration.Extended.Users = Users;
			// The ?? only reads the default gateway when the existing gateway returns null. Each
			// section falls back on its own, so existing groups can end up next to default
			// definitions.
			configuration.Extended.AuthorisationGroups = ExistingFiles.ReadAuthorisationGroups() ?? DefaultFiles.ReadAuthorisationGroups();
			configuration.Extended.AuthorisationDefinitions = ExistingFiles.ReadAuthorisationDefinitions() ?? DefaultFiles.ReadAuthorisationDefinitions();
			configuration.Extended.ElectronicSignatureDefinitions = ExistingFiles.ReadSignatureDefinitions() ?? DefaultFiles.ReadSignatureDefinitions();
		}
	}
}
