/*
 * Updates the internal data and manager account passwords from registry settings.
 * Str.DefaultIfEmpty receives the registry value along with the password already on the
 * configuration.
 */
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Files;
using System;

namespace ConfigurationReaders
{
	internal class RegistryPasswordsReader : IConfigurationReader
	{
		private readonly IRegistrySettings registry;

		public RegistryPasswordsReader(IRegistrySettings registry)
		{
			this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
		}

		private IRegistrySettings Registry { get { return registry; } }

		public void Read(SecurityConfiguration configuration)
		{
			// The second argument is whatever value the configuration held before this reader ran.
			configuration.InternalAccounts.DataAccountPassword = Str.DefaultIfEmpty(Registry.InternalDataAccountPassword, configuration.InternalAccounts.DataAccountPassword);
			configuration.InternalAccounts.ManagerAccountPassword = Str.DefaultIfEmpty(Registry.InternalManagerAccountPassword, configuration.InternalAccounts.ManagerAccountPassword);
		}
	}
}
