/*
 * Copies the two electronic-signature switches from the registry settings into the Signatures
 * section of the configuration passed to Read.
 */
using System;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Files;
using NormeRex.Security.SQLite;

namespace ConfigurationReaders
{
	internal class SignatureSettingsReader : IConfigurationReader
	{
		private readonly IRegistrySettings registry;

		public SignatureSettingsReader(IRegistrySettings registry)
		{
			this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
		}

		private IRegistrySettings Registry { get { return this.registry; } }

		public void Read(SecurityConfiguration configuration)
		{
			// The existing Signatures object is updated in place rather than replaced, so a null
			// Signatures would throw here.
			var electronicSignatures = configuration.Signatures;
			electronicSignatures.Enabled = this.Registry.UseElectronicSignatures;
			electronicSignatures.SignatureRequiresSignerToRemainValid = this.Registry.SignatureRequiresSignerToRemainValid;
		}
	}
}
