/*
 * Replaces the stored authorisation definitions with the template's copy, for versions passing the
 * range check with no minimum and HighestVersion 10.0.
 */
using System;
using NormeRex.Security.Data.Interfaces;

namespace Authorisation.UpgradeSteps
{
	internal class AuthorisationDefinitionsMigration : ConfigurationMigrationStep
	{
		protected override Version MinimumVersion => null;

		protected override Version HighestVersion => new Version(10, 0);

		public AuthorisationDefinitionsMigration(IConfigurationGateway configurationGateway, IConfigurationReadonlyGateway templateConfigurationGateway)
			: base(configurationGateway, templateConfigurationGateway)
		{
		}

		public override void Apply()
		{
			// This is a whole overwrite, so any local edits to the definitions are lost.
			ConfigurationGateway.WriteAuthorisationDefinitions(TemplateConfigurationGateway.ReadAuthorisationDefinitions());
		}
	}
}
