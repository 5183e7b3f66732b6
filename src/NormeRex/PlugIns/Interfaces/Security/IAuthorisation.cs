/*
 * Contract for group-based authorisation: it is set up from two configuration strings, answers
 * whether a user group may perform an operation on a definition, and lists, builds, creates,
 * updates and removes authorisation groups.
 */
using System.Collections.Generic;
using System.Security.Principal;

namespace NormeRex.PlugIns.Interfaces.Security
{
	public interface IAuthorisation
	{
		void Initialise(string groupsConfig, string definitionsConfig);

		bool CanUserPerformOperation(string userGroupId, string definition, string operation);

		IEnumerable<AuthorisationGroupTitle> GetAvailableAuthorisationGroups();

		AuthorisationGroup GetAuthorisationGroupDetails(string groupId);

		AuthorisationGroup BuildGroupTemplate();

		void CreateAuthorisationGroup(AuthorisationGroup authorisationGroup);

		void UpdateAuthorisationGroup(AuthorisationGroup authorisationGroup);

		void RemoveAuthorisationGroup(string groupName);
	}
}
