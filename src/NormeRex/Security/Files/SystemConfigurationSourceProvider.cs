/*
 * Configuration source provider that uses registry settings given by the caller, with the manager
 * folder as its protected folder.
 */
using System;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Security.Files
{
	public class SystemConfigurationSourceProvider : ConfigurationSourceProvider
	{
		private readonly IRegistrySettings registry;

		/// <summary>
		/// The manager folder is passed to the base constructor as an IProtectedFolder, which the
		/// gateway and logs access then use.
		/// </summary>
		public SystemConfigurationSourceProvider(IRegistrySettings registry, IProtectedManagerFolder managerFolder, ILog log)
			: base(managerFolder, log)
		{
			this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
		}

		protected override IRegistrySettings Registry { get { return this.registry; } }
	}
}
