/*
 * Converts authorisation groups in both directions between the XML-bound types and the domain
 * types, using a shared definitions catalogue. Both directions walk the catalogue in order, so the
 * output holds one definition per catalogue entry, whatever definitions the input group carries.
 * Names and descriptions of operations come from the catalogue, and their values come from the
 * group.
 */
namespace NormeRex.Security.Authorisation
{
    using System.Linq;
    using NormeRex.Security.Data.Models;

    public static class AuthorisationGroupExtensions
    {
        public static AuthorisationGroup Convert(this AuthorisationGroupsGroup xmlGroup, AuthorisationDefinitions xmlDefinitions)
        {
            var definitions = new AuthorisationDefinition[0];

            foreach (var delegateDefinition in xmlDefinitions.Definition)
            {
                // If the group has no definition list, this yields null. If the group repeats a
                // catalogue id, SingleOrDefault throws.
                var xmlGroupDefinition = xmlGroup.Definition?.SingleOrDefault(group => group.Id == delegateDefinition.Id);

                // When the group has this definition, Join keeps only operations whose ids appear
                // in both the group and the catalogue, so a catalogue operation the group lacks is
                // dropped rather than set to false. Otherwise every catalogue operation is emitted
                // with value false.
                var operations = (xmlGroupDefinition != null) ? xmlGroupDefinition.Operation
                    .Join(delegateDefinition.Operation, definitionOperation => definitionOperation.Id, operation => operation.Id, (claimedOperation, definedOperation) => new AuthorisationOperation(definedOperation.Id, definedOperation.Name, definedOperation.Description, claimedOperation.Value))
                    .ToList() :
                    delegateDefinition
                    .Operation
                    .Select(el => new AuthorisationOperation(el.Id, el.Name, el.Description, false));

                var definition = new AuthorisationDefinition(delegateDefinition.Id, delegateDefinition.Name, operations);
                // Append then ToArray copies the array on each pass, which keeps catalogue order.
                definitions = definitions.Append(definition).ToArray();
            }

            return new AuthorisationGroup(xmlGroup.Id, xmlGroup.Name, xmlGroup.Description, xmlGroup.SigningRightsProtocol, xmlGroup.SigningRightsResults, definitions);
        }

        public static AuthorisationGroupsGroup Convert(this AuthorisationGroup authorisationGroup, AuthorisationDefinitions xmlDefinitions)
        {
            AuthorisationGroupsGroupDefinition ConvertDefinition(AuthorisationDefinitionsDefinition claimedDefinition)
            {
                // A group definition with no catalogue match is never looked up, so it is left out
                // of the result.
                var definition = authorisationGroup.Definitions.SingleOrDefault(el => el.Id == claimedDefinition.Id);

                return new AuthorisationGroupsGroupDefinition
                {
                    Id = claimedDefinition.Id,
                    Operation = claimedDefinition
                        .Operation
                        .Select(claimedOperation =>
                        {
                            var operation = definition?.Operations.SingleOrDefault(el => el.Id == claimedOperation.Id);
                            // A missing definition or operation falls back to false. For example,
                            // a catalogue operation the group never stored is written as denied.
                            var value = (operation is not null) ? operation.Value : false;

                            return new AuthorisationGroupsGroupDefinitionOperation { Id = claimedOperation.Id, Value = value };
                        })
                        .ToArray()
                };
            }

            var definitions = new AuthorisationGroupsGroupDefinition[0];

            foreach (var definition in xmlDefinitions.Definition)
            {
                var convertedDefinition = ConvertDefinition(definition);
                definitions = definitions.Append(convertedDefinition).ToArray();
            }


            return new AuthorisationGroupsGroup
            {
                Id = authorisationGroup.Id,
                Name = authorisationGroup.Name,
                Description = authorisationGroup.Description,
                SigningRightsProtocol = authorisationGroup.SigningRightsProtocol,
                SigningRightsResults = authorisationGroup.SigningRightsResults,
                Definition = definitions
            };
        }
    }
}
