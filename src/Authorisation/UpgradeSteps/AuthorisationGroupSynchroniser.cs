/*
 * Merges authorisation definitions from a template configuration into the current configuration.
 * Apply reads both group sets and copies the template wholesale when the current set is empty.
 * Otherwise it matches groups by Id and passes each group's definitions to UpdateDefinitions. For
 * each definition a subclass lists, that method appends template operations the current definition
 * lacks, then Apply writes the modified groups back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace Authorisation.UpgradeSteps
{
    internal abstract class AuthorisationGroupSynchroniser : ConfigurationMigrationStep
    {
        /// <summary>
        /// Subclasses name the definitions and operation Ids to add. Only Ids are compared; the
        /// appended operation objects come from the template.
        /// </summary>
        protected abstract IEnumerable<AuthorisationGroupsGroupDefinition> UpdatedDefinitions { get; }

        protected AuthorisationGroupSynchroniser(
            IConfigurationGateway configurationGateway,
            IConfigurationReadonlyGateway templateConfigurationGateway) : base(configurationGateway, templateConfigurationGateway)
        {
        }

        protected override Version MinimumVersion => null;

        public override void Apply()
        {
            var authorisationGroups = ConfigurationGateway.ReadAuthorisationGroups();
            var templateAuthorisationGroups = TemplateConfigurationGateway.ReadAuthorisationGroups();

            // A null configuration, a null group array and an empty one all lead to the template
            // being written as is.
            if (authorisationGroups?.Group?.Any() != true)
            {
                ConfigurationGateway.WriteAuthorisationGroups(templateAuthorisationGroups);
                return;
            }

            // Roll through each group and update only those definitions that are changed.
            foreach (var group in authorisationGroups.Group)
            {
                // Groups found only in the template are never added. A current group without a
                // template match gets an empty array, so nothing changes in it.
                var otherGroup = templateAuthorisationGroups.Group.FirstOrDefault(g => g.Id == group.Id);
                var otherDefinitions = otherGroup?.Definition ?? new AuthorisationGroupsGroupDefinition[0];

                group.Definition = this.UpdateDefinitions(group.Definition, otherDefinitions);
            }

            ConfigurationGateway.WriteAuthorisationGroups(authorisationGroups);
        }

        /// <summary>
        /// This will update the definitions
        /// </summary>
        private AuthorisationGroupsGroupDefinition[] UpdateDefinitions(AuthorisationGroupsGroupDefinition[] definitions, AuthorisationGroupsGroupDefinition[] otherDefinitions)
        {
            if (definitions == null)
            {
                return null;
            }

            foreach (var templateUpdatedDefinition in UpdatedDefinitions)
            {
                var definitionId = LINQWhereExtensions.IndexWhere(definitions, d => d.Id == templateUpdatedDefinition.Id);
                var otherDefinition = otherDefinitions != null ? otherDefinitions.FirstOrDefault(d => d.Id == templateUpdatedDefinition.Id) : null;

                if (definitionId == -1 || otherDefinition?.Operation == null)
                {
                    continue;
                }

                foreach (var operation in templateUpdatedDefinition.Operation)
                {
                    // A null Operation array also skips, because ?. yields null, which is not
                    // false. Only existing arrays are extended.
                    if (definitions[definitionId].Operation?.Any(o => o.Id == operation.Id) != false)
                    {
                        continue;
                    }

                    var applicableOperation = otherDefinition.Operation.FirstOrDefault(o => o.Id == operation.Id);
                    if (applicableOperation == null)
                    {
                        continue;
                    }

                    // Example: current operations [A, B], template has C, subclass lists C, result
                    // [A, B, C].
                    var operations = definitions[definitionId].Operation.ToList();
                    operations.Add(applicableOperation);
                    definitions[definitionId].Operation = operations.ToArray();

                }
            }

            return definitions;
        }
    }
}
