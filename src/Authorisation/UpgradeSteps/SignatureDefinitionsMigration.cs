/*
 * Overwrites the stored signature definitions with the template's copy when the version passes the
 * range check with no minimum and HighestVersion 7.0.
 */
using System;
using NormeRex.Security.Data.Interfaces;

namespace Authorisation.UpgradeSteps
{
	internal class SignatureDefinitionsMigration : ConfigurationMigrationStep
	{
		private readonly Version _highestVersion = new Version(7, 0);

		protected override Version MinimumVersion => null;

		protected override Version HighestVersion => _highestVersion;

		public SignatureDefinitionsMigration(IConfigurationGateway configurationGateway, IConfigurationReadonlyGateway templateConfigurationGateway)
			: base(configurationGateway, templateConfigurationGateway)
		{
		}

		public override void Apply()
		{
			// The template content replaces the current definitions entirely, with no merging.
			ConfigurationGateway.WriteSignatureDefinitions(TemplateConfigurationGateway.ReadSignatureDefinitions());
		}
	}
}
