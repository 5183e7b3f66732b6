/*
 * Configuration source provider that builds its registry settings from the Registry.config file in
 * the protected folder, instead of taking them from the caller.
 */
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Files;

namespace NormeRex.Security.Files
{
	public class BackupConfigurationSourceProvider : ConfigurationSourceProvider
	{
		private readonly IRegistrySettings registry;

		public BackupConfigurationSourceProvider(IProtectedFolder protectedFolder, ILog log) :
			base(protectedFolder, log)
		{
			// The base constructor has already set ProtectedFolder and Log at this point. The file
			// is read only once, here, so later changes to it are not picked up.
			this.registry = this.CreateRegistry();
		}

		protected override IRegistrySettings Registry { get { return this.registry; } }

		private IRegistrySettings CreateRegistry()
		{
			var gateway = new ConfigurationFilesGateway(this.ProtectedFolder, this.Log);
			// If the file cannot be read, ReadRegistryConfiguration returns an empty
			// configuration, so this never wraps null.
			return new RegistryConfiguration(gateway.ReadRegistryConfiguration(), this.Log);
		}
	}
}
