/*
 * Base for migration steps that edit the live configuration. It holds the writable gateway and the
 * read-only template gateway, which subclasses reach through protected properties.
 */
using System;
using NormeRex.Security.Data.Interfaces;

namespace Authorisation.UpgradeSteps
{
	internal abstract class ConfigurationMigrationStep : MigrationStepBase
	{
		private readonly IConfigurationGateway _configurationGateway;

		private readonly IConfigurationReadonlyGateway _templateConfigurationGateway;

		protected IConfigurationGateway ConfigurationGateway => _configurationGateway;

		protected IConfigurationReadonlyGateway TemplateConfigurationGateway => _templateConfigurationGateway;

		protected ConfigurationMigrationStep(IConfigurationGateway configurationGateway, IConfigurationReadonlyGateway templateConfigurationGateway)
		{
			// Both gateways are required: a null one throws ArgumentNullException at construction,
			// so Apply in subclasses can use them without checks.
			_configurationGateway = ((configurationGateway != null) ? configurationGateway : throw new ArgumentNullException("configurationGateway"));
			_templateConfigurationGateway = templateConfigurationGateway ?? throw new ArgumentNullException("templateConfigurationGateway");
		}
	}
}
