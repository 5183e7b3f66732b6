/*
 * Gets the manager folder impersonation account from the registry settings. It runs
 * RegistryPasswordsReader over a new SecurityConfiguration and takes the account from it.
 */
using System;
using ConfigurationReaders;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;

namespace NormeRex.Security.Files
{
	public class InternalSecurityAccountProvider : IInternalSecurityAccountProvider
	{
		private readonly IRegistrySettings registry;

		public InternalSecurityAccountProvider(IRegistrySettings registry)
		{
			this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
		}

		private IRegistrySettings Registry { get { return this.registry; } }


		public ImpersonationAccount GetManagerFolderAccount()
		{
			// A new configuration on each call means the account depends only on what the
			// passwords reader fills in from the registry.
			var configuration = new SecurityConfiguration();

			var configurationReader = new RegistryPasswordsReader(this.Registry);

			configurationReader.Read(configuration);

			return configuration.GetManagerFolderImpersonationAccount();
		}
	}
}
