/*
 * Runs the configuration upgrade for an installed version. The constructor builds one file-based
 * gateway over the protected folder and one embedded template gateway. Every step created by
 * CreateMigrationSteps shares these two gateways, so a step sees what earlier steps wrote. Migrate
 * keeps the steps whose IsApplicableTo accepts the version, logs each step's type name, then
 * applies the step, in array order.
 */
using System;
using System.Linq;
using Authorisation.UpgradeSteps;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Files;

namespace NormeRex.Security.Migration
{
	public class ConfigurationMigrator
	{
		private readonly IConfigurationGateway _configurationGateway;

		private readonly IConfigurationReadonlyGateway _templateConfigurationGateway;

		private readonly IWinUsers _winUsers;

		private readonly ILog _log;

		private IConfigurationGateway ConfigurationGateway => _configurationGateway;

		private IConfigurationReadonlyGateway TemplateConfigurationGateway => _templateConfigurationGateway;

		private IWinUsers WinUsers => _winUsers;

		private ILog Log => _log;

		public ConfigurationMigrator(IProtectedFolder protectedFolder, IWinUsers winUsers, ILog log)
		{
			_configurationGateway = new ConfigurationFilesGateway(protectedFolder, log);
			_templateConfigurationGateway = new EmbeddedConfigurationGateway();
			_winUsers = ((winUsers != null) ? winUsers : throw new ArgumentNullException("winUsers"));
			_log = log ?? throw new ArgumentNullException("log");
		}

		public void Migrate(Version version)
		{
			// The same input version is tested for every step, and each test runs lazily just
			// before that step is applied. An exception from Apply stops the remaining steps.
			foreach (MigrationStepBase item in CreateMigrationSteps().Where((ConfigurationMigrationStep step) => step.IsApplicableTo(version)))
			{
				Log.Debug("Migrator " + item.GetType().Name + " started.", null);
				item.Apply();
			}
		}

		private ConfigurationMigrationStep[] CreateMigrationSteps()
		{
			// Each call creates fresh step instances, and reordering this array changes the order
			// of writes.
			return new ConfigurationMigrationStep[7]
			{
				new ElectronicSignaturesAndScriptingUpgrade(ConfigurationGateway, TemplateConfigurationGateway),
				new SignatureDefinitionsMigration(ConfigurationGateway, TemplateConfigurationGateway),
				new ElectronicSignaturesConfigMigration(ConfigurationGateway, TemplateConfigurationGateway),
				new AdminUserRemovalMigration(ConfigurationGateway, TemplateConfigurationGateway, WinUsers),
				new QuickEditAndExportUpgrade(ConfigurationGateway, TemplateConfigurationGateway),
				new AuthorisationDefinitionsMigration(ConfigurationGateway, TemplateConfigurationGateway),
				new DataImportMigration(ConfigurationGateway, TemplateConfigurationGateway)
			};
		}
	}
}
