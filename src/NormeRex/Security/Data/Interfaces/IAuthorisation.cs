using System.Collections.Generic;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface to examine authorisation rights of user
    /// </summary>
    public interface IAuthorisation
    {
        /// <summary>
        /// Call before any query so groups and definitions are loaded.
        /// </summary>
        void Initialise();

        /// <summary>
        /// Returns true if user can perform operation defined by given path
        /// </summary>
        /// <param name="definition">
        /// Both operations and definitions are defined by ids and form a dotted path, for example:
        /// for assessmentDefinitionId = 0.0.0, operationId = "add" will be interpreted as follows:
        /// check the operation named "add" of definition "0.0.0"
        /// assessmentDefinitionId = 0.0.0.1, operationId = "" and forceMustMatch = false - will be interpreted as follows: check:
        /// the operation named "add" of definition "0.0.0.1"
        /// assessmentDefinitionId = 0.0.0.1, operationId = "add" and forceMustMatch = false - will be interpreted as follows: check the
        /// the operation named "add" of definitions "0.0.0.1" or "0.0.0"
        /// assessmentDefinitionId = 0.0.0.1, operationId = "edit" and forceMustMatch = true - will be interpreted as follows: check
        /// the operation named "edit" of definition "0.0.0.1" only but not parent operations
        /// </param>
        /// <param name="operation">Operation name</param>
        bool CanUserPerformOperation(string userGroupId, string definition, string operation);

        /// <summary>
        /// Returns a list of available authorization groups with Ids and Names
        /// </summary>
        IEnumerable<AuthorisationGroupTitle> GetAvailableAuthorisationGroups();

        /// <summary>
        /// Returns group lookup by group id, or null if group not found
        /// </summary>
        AuthorisationGroup GetAuthorisationGroupDetails(string groupId);

        /// <summary>
        /// Returns a skeleton for an authorization group
        /// according to the current authorization definitions
        /// </summary>
        AuthorisationGroup BuildGroupTemplate();

        /// <summary>
        /// Creates an authorisation group for an
        /// application policy
        /// </summary>
        void CreateAuthorisationGroup(AuthorisationGroup authorisationGroup);

        /// <summary>
        /// Updates an existing authorisation group
        /// </summary>
        void UpdateAuthorisationGroup(AuthorisationGroup authorisationGroup);

        /// <summary>
        /// Removes an existing authorization group
        /// </summary>
        void RemoveAuthorisationGroup(string groupName);

        /// <param name="isProtocol">
        /// If true then assessment must not be undergoing data capture
        /// </param>
        bool CanUserSignDocument(string userGroupId, string reasonId, bool isProtocol);

        /// <summary>
        /// Returns all currently available signature definitions
        /// </summary>
        ElectronicSignatureDefinitions GetElectronicSignaturesDefinitions();
    }
}
