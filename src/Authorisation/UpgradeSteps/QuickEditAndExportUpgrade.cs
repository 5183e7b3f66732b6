/*
 * Describes the quick-edit and data-export permissions for the authorisation group synchroniser
 * base class to apply. It supplies two definitions, Analysis with an EditWithQuickProtocolEditor
 * operation and DataExport with a CertifyExports operation, and reports 8.0 as the step's highest
 * version.
 */
using System;
using System.Collections.Generic;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace Authorisation.UpgradeSteps
{
	internal class QuickEditAndExportUpgrade : AuthorisationGroupSynchroniser
	{
		private const string AnalysisDefinitionId = "Analysis";

		private const string EditWithQuickProtocolEditorOperationId = "EditWithQuickProtocolEditor";

		private const string DataExportDefinitionId = "DataExport";

		private const string CertifyExportsOperationId = "CertifyExports";

		private readonly IEnumerable<AuthorisationGroupsGroupDefinition> updatedDefinitions;

		private readonly Version highestVersion = new Version(8, 0);

		public QuickEditAndExportUpgrade(IConfigurationGateway configurationGateway, IConfigurationReadonlyGateway templateConfigurationGateway)
			: base(configurationGateway, templateConfigurationGateway)
		{
			// Each operation is given only an Id. Value is never assigned, so it keeps its type's
			// default.
			AuthorisationGroupsGroupDefinition[] definitions = new AuthorisationGroupsGroupDefinition[2]
			{
				new AuthorisationGroupsGroupDefinition
				{
					Id = "Analysis",
					Operation = new AuthorisationGroupsGroupDefinitionOperation[1]
					{
						new AuthorisationGroupsGroupDefinitionOperation
						{
							Id = "EditWithQuickProtocolEditor"
						}
					}
				},
				null
			};
			AuthorisationGroupsGroupDefinition dataExportDefinition = new AuthorisationGroupsGroupDefinition();
			dataExportDefinition.Id = "DataExport";
			dataExportDefinition.Operation = new AuthorisationGroupsGroupDefinitionOperation[1]
			{
				new AuthorisationGroupsGroupDefinitionOperation
				{
					Id = "CertifyExports"
				}
			};
			definitions[1] = dataExportDefinition;
			updatedDefinitions = definitions;
		}

		/// <summary>
		/// Every access returns the same two-element array built in the constructor.
		/// </summary>
		protected override IEnumerable<AuthorisationGroupsGroupDefinition> UpdatedDefinitions => updatedDefinitions;

		protected override Version HighestVersion => highestVersion;
	}
}
