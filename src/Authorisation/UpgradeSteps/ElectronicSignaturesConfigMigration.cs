/*
 * Makes sure the system configuration's appSettings carry the
 * ElectronicSignaturesDefinitionsConfig key with a value. When there are no settings to keep,
 * Apply writes the template's system configuration instead. Otherwise
 * EnsureDefinitionsConfigSetting patches the loaded object in memory and Apply writes that object
 * back.
 */
using System;
using System.Linq;
using NormeRex.Security.Data.Interfaces;

namespace Authorisation.UpgradeSteps
{
	internal class ElectronicSignaturesConfigMigration : ConfigurationMigrationStep
	{
		private const string DefinitionsConfigKey = "ElectronicSignaturesDefinitionsConfig";

		private const string DefaultDefinitionsFile = "ElectronicSignaturesDefinitions.xml";

		private readonly Version _highestVersion = new Version(7, 0);

		protected override Version MinimumVersion => null;

		protected override Version HighestVersion => _highestVersion;

		public ElectronicSignaturesConfigMigration(IConfigurationGateway configurationGateway, IConfigurationReadonlyGateway templateConfigurationGateway)
			: base(configurationGateway, templateConfigurationGateway)
		{
		}

		public override void Apply()
		{
			NormeRex.Security.Data.Models.configuration configuration = ConfigurationGateway.ReadSystemConfiguration();
			// The == true test sends a null configuration, null appSettings and an empty array all
			// into the template branch.
			if (!(configuration?.appSettings?.Any() == true))
			{
				ConfigurationGateway.WriteSystemConfiguration(TemplateConfigurationGateway.ReadSystemConfiguration());
				return;
			}
			EnsureDefinitionsConfigSetting(configuration);
			ConfigurationGateway.WriteSystemConfiguration(configuration);
		}

		private void EnsureDefinitionsConfigSetting(NormeRex.Security.Data.Models.configuration configuration)
		{
			// The key match is exact and case-sensitive, and with duplicate keys only the first
			// one is touched. For example, an entry with an empty value gets
			// ElectronicSignaturesDefinitions.xml, and a missing entry is appended carrying that
			// value.
			NormeRex.Security.Data.Models.add add = configuration.appSettings.FirstOrDefault((NormeRex.Security.Data.Models.add setting) => setting.key == DefinitionsConfigKey);
			if (add == null)
			{
				add = new NormeRex.Security.Data.Models.add
				{
					key = DefinitionsConfigKey
				};
				configuration.appSettings = configuration.appSettings.Concat(new NormeRex.Security.Data.Models.add[1] { add }).ToArray();
			}
			if (string.IsNullOrEmpty(add.value))
			{
				add.value = DefaultDefinitionsFile;
			}
		}
	}
}
