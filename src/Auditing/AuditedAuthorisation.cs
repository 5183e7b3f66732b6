using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Security;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.SecurityManagement;

namespace Auditing
{
    /// <summary>
    /// Decorator over the authorisation core. Only creating, updating and removing groups writes
    /// audit entries. Every other member forwards unchanged.
    /// </summary>
    internal class AuditedAuthorisation : AuditingServiceBase, IAuthorisation
    {
        /// <summary>
        /// Audit trail constants
        /// </summary>
        private const string AuthorisationGroupAuditCategory = "Authorisation Group";

        /// <summary>
        /// Reference for the authorisation core
        /// </summary>
        private readonly IAuthorisation authorisation;

        /// <summary>
        /// Constructor which takes an instance of the authorisation core
        /// </summary>
        /// <param name="core">Instance of the authorisation core</param>
        /// <param name="auditTrail">Reference to the audit trail core</param>
        /// <param name="currentUser">Current user cache</param>
        public AuditedAuthorisation(IAuthorisation core, IAuditTrail auditTrail, CurrentUser currentUser) : base(auditTrail, currentUser)
        { authorisation = core ?? throw new ArgumentNullException(nameof(core)); }

        /// <summary>
        /// Initialises the core required to support the security requirements of the application
        /// </summary>
        public void Initialise() => authorisation.Initialise();

        /// <summary>
        /// Returns whether the user is authorised to perform an operation on a definition
        /// </summary>
        /// <param name="userGroupId">User group id</param>
        /// <param name="definition">Definition name</param>
        /// <param name="operation">Operation name</param>
        /// <returns>True if the user has permissions otherwise false</returns>
        public bool CanUserPerformOperation(string userGroupId, string definition, string operation)
        {
            return authorisation.CanUserPerformOperation(userGroupId, definition, operation);
        }

        /// <summary>
        /// Returns the list of user groups based on current user setup
        /// </summary>
        /// <returns>List of user group definitions</returns>
        public IEnumerable<AuthorisationGroupTitle> GetAvailableAuthorisationGroups()
        {
            return authorisation.GetAvailableAuthorisationGroups();
        }

        /// <summary>
        /// Reads user group details
        /// </summary>
        /// <param name="groupId">Group Id</param>
        /// <returns>Group</returns>
        public AuthorisationGroup GetAuthorisationGroupDetails(string groupId)
        {
            return authorisation.GetAuthorisationGroupDetails(groupId);
        }

        /// <summary>
        /// Builds a template for a new group
        /// </summary>
        /// <returns>Group</returns>
        public AuthorisationGroup BuildGroupTemplate()
        {
            return authorisation.BuildGroupTemplate();
        }

        /// <summary>
        /// Persists a new authorisation group into the system
        /// </summary>
        /// <param name="authorisationGroup">Definition</param>
        public void CreateAuthorisationGroup(AuthorisationGroup authorisationGroup)
        {
            // The core call runs first, so if it throws, no audit entry is written for a change
            // that did not happen.
            authorisation.CreateAuthorisationGroup(authorisationGroup);

            string action = "Create Authorisation Group";

            // With no original passed, every operation in the group is listed in the notes,
            // whatever its value.
            string[] notes = new string[]
            {
                "New authorisation group ", authorisationGroup.Name, " was created.",
                Environment.NewLine, BuildGroupChangeNotes(authorisationGroup)
            };

            RecordAudit(action, string.Concat(notes));
        }

        /// <summary>
        /// Updates an existing authorisation group in the system
        /// </summary>
        /// <param name="authorisationGroup">Definition</param>
        public void UpdateAuthorisationGroup(AuthorisationGroup authorisationGroup)
        {
            // The original must be read before the update is applied. Otherwise the diff would
            // compare the group with itself and record nothing.
            AuthorisationGroup original = authorisation.GetAuthorisationGroupDetails(authorisationGroup.Id);

            authorisation.UpdateAuthorisationGroup(authorisationGroup);

            string action = "Update Authorisation Group";

            // The entry is headed by the name before the update, so a rename stays traceable to
            // the old name. The new name appears in the change lines.
            string[] notes = new string[]
            {
                "Authorisation group ", original.Name, " was updated.",
                Environment.NewLine, BuildGroupChangeNotes(authorisationGroup, original)
            };

            RecordAudit(action, string.Concat(notes));
        }

        /// <summary>
        /// Removes an authorisation group from the system
        /// </summary>
        /// <param name="groupName">Name of the group</param>
        public void RemoveAuthorisationGroup(string groupName)
        {
            // Only the group name is recorded, because no details are read before removal.
            authorisation.RemoveAuthorisationGroup(groupName);
            RecordAudit("Remove Authorisation Group", string.Concat("Authorisation group ", groupName, " was removed."));
        }

        /// <summary>
        /// Returns whether the current user is authorised to sign the document
        /// </summary>
        /// <param name="userGroupId">Users group Id</param>
        /// <param name="reasonId">Reason for authorisation</param>
        /// <param name="isProtocol">Indicates whether this is for protocol documents or execution data</param>
        /// <returns>True if authorised otherwise false</returns>
        public bool CanUserSignDocument(string userGroupId, string reasonId, bool isProtocol)
        {
            return authorisation.CanUserSignDocument(userGroupId, reasonId, isProtocol);
        }

        /// <summary>
        /// Returns the list of electronic signature definitions
        /// </summary>
        /// <returns>Definitions</returns>
        public ElectronicSignatureDefinitions GetElectronicSignaturesDefinitions()
        {
            return authorisation.GetElectronicSignaturesDefinitions();
        }

        /// <summary>
        /// Builds the authorisation group audit trail entry
        /// </summary>
        /// <param name="authorisationGroup">The new authorisation group provided</param>
        /// <param name="originalAuthorisationGroup">The original authorisation group</param>
        private string BuildGroupChangeNotes(AuthorisationGroup authorisationGroup, AuthorisationGroup originalAuthorisationGroup = null)
        {
            StringBuilder builder = new StringBuilder();
            // Name and description are compared only on update. On create they already appear in
            // the header.
            if (originalAuthorisationGroup != null)
            {
                if (!string.Equals(authorisationGroup.Name, originalAuthorisationGroup.Name)) builder.AppendLine(string.Concat("Name was changed from `", originalAuthorisationGroup.Name, "` to `", authorisationGroup.Name, "`."));
                // Only the new description is written, not the previous one.
                if (!string.Equals(authorisationGroup.Description, originalAuthorisationGroup.Description)) builder.AppendLine(string.Concat("Description was changed to `", authorisationGroup.Description, "`."));
            }

            bool operationsHeaderWritten = false;

            // Only definitions and operations present in the new group are examined. Matching
            // against the original is by Id, not by position or name.
            foreach (AuthorisationDefinition definition in authorisationGroup.Definitions)
            {
                AuthorisationDefinition originalDefinition = (originalAuthorisationGroup == null) ? null : originalAuthorisationGroup.Definitions.FirstOrDefault(candidate => candidate.Id == definition.Id);
                foreach (AuthorisationOperation operation in definition.Operations)
                {
                    AuthorisationOperation originalOperation = (originalDefinition == null) ? null : originalDefinition.Operations.FirstOrDefault(candidate => candidate.Id == operation.Id);
                    // This is null when there is no original operation. The lifted comparison
                    // below then treats null as different from both true and false. For example,
                    // on create an operation with value false still gives "Def - Op: False".
                    bool? originalValue = originalOperation?.Value;
                    bool newValue = operation.Value;
                    if (originalValue != newValue)
                    {
                        // The header is written once, and only if at least one operation differs.
                        // An unchanged group produces no "Operations:" line.
                        if (!operationsHeaderWritten)
                        {
                            builder.AppendLine("Operations:");
                            operationsHeaderWritten = true;
                        }
                        // The value printed is the new one. The previous value is implied, because
                        // only changed operations are listed.
                        builder.AppendLine($"{definition.Name} - {operation.Name}: {operation.Value}");
                    }
                }
            }
            return builder.ToString();
        }
    }
}
