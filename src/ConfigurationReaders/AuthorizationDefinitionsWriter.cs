/*
 * Writes the authorisation definitions and then the electronic-signature definitions to the
 * configuration gateway. For each set it takes the imported data when it has entries, or the
 * embedded defaults otherwise. WriteSettings is the override that runs both writes.
 */
using System.Linq;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Files;

namespace ConfigurationReaders
{
    internal  class AuthorizationDefinitionsWriter : ConfigurationWriterBase
	{
		private readonly IConfigurationGateway configurationGateway;

		public AuthorizationDefinitionsWriter(IConfigurationGateway configurationGateway)
		{
			this.configurationGateway = configurationGateway ?? throw new System.ArgumentNullException(nameof(configurationGateway));
		}

		private NormeRex.Security.Data.Interfaces.IConfigurationGateway ConfigurationGateway { get { return this.configurationGateway; } }

		private NormeRex.Desktop.Security.ImportedDataModels ImportedDataModels => this.Configuration.Extended;

		protected override void WriteSettings()
		{
			this.WriteAuthorisationDefinitions();
			this.WriteSignatureDefinitions();
		}

		private void WriteAuthorisationDefinitions()
		{
			// Embedded defaults are used when IgnoreData is set or the imported list is null or
			// empty. The "?.Any() != true" check treats a missing model, a missing list and a list
			// with zero items the same way. For example, a Definition with no items gives false
			// from Any(), so the defaults are written.
			var definitions = ImportedDataModels.IgnoreData || ImportedDataModels.AuthorisationDefinitions?.Definition?.Any() != true
				? EmbeddedConfigurationGateway.ReadAuthorisationDefinitions()
				: ImportedDataModels.AuthorisationDefinitions;

			this.ConfigurationGateway.WriteAuthorisationDefinitions(definitions);
		}

		private void WriteSignatureDefinitions()
		{
			// Uses the same fallback rule as the authorisation definitions, but checks the Reason
			// list instead.
			var definitions = ImportedDataModels.IgnoreData || ImportedDataModels.ElectronicSignatureDefinitions?.Reason?.Any() != true
				? EmbeddedConfigurationGateway.ReadSignatureDefinitions()
				: ImportedDataModels.ElectronicSignatureDefinitions;

			this.ConfigurationGateway.WriteSignatureDefinitions(definitions);
		}
	}
}
