/*
 * Supplies the base synchroniser with one updated group definition, for versions in the range
 * ending at 10.0. That definition is the DataImport group holding the single operation
 * ValidateInternalImportIntegrity.
 */
using System;
using System.Collections.Generic;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace Authorisation.UpgradeSteps
{
	internal class DataImportMigration : AuthorisationGroupSynchroniser
	{
		private const string GroupId = "DataImport";

		private const string OperationId = "ValidateInternalImportIntegrity";

		private readonly IEnumerable<AuthorisationGroupsGroupDefinition> _updatedDefinitions;

		private readonly Version _highestVersion = new Version(10, 0);

		protected override IEnumerable<AuthorisationGroupsGroupDefinition> UpdatedDefinitions => _updatedDefinitions;

		protected override Version HighestVersion => _highestVersion;

		public DataImportMigration(IConfigurationGateway configurationGateway, IConfigurationReadonlyGateway templateConfigurationGateway)
			: base(configurationGateway, templateConfigurationGateway)
		{
			// The definition list is built once per instance. MinimumVersion is not overridden
			// here, so its value comes from a base class above ConfigurationMigrationStep, since
			// MigrationStepBase leaves it abstract.
			_updatedDefinitions = new AuthorisationGroupsGroupDefinition[1] { new AuthorisationGroupsGroupDefinition
			{
				Id = GroupId,
				Operation = new AuthorisationGroupsGroupDefinitionOperation[1]
				{
					new AuthorisationGroupsGroupDefinitionOperation
					{
						Id = OperationId
					}
				}
			} };
		}
	}
}
