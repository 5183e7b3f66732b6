namespace NormeRex.Security.Authorisation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using AuthorisationInternals;
    using NormeRex.Common;
    using NormeRex.PlugIns;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;

    /// <summary>
    /// This class represents a simple, internally maintained XML implementation of <see cref="IAuthorisation" />
    /// </summary>
    /// <seealso cref="NormeRex.Security.Data.Interfaces.IAuthorisation" />
    public class SimpleXmlAuthorisation : IAuthorisation
    {
        /// <summary>
        /// The empty string argument message
        /// </summary>
        public const string EmptyStringArgumentMessage = "The given value must be a non-empty string";

        #region Fields

        /// <summary>
        /// See <see cref="ConfigurationFilesGateway"/>
        /// </summary>
        private readonly IConfigurationGateway configurationFilesGateway;

        /// <summary>
        /// Is this instance initialized
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// The authorisation definitions
        /// </summary>
        private AuthorisationDefinitions authorisationDefinitions;

        /// <summary>
        /// The electronic signature definitions
        /// </summary>
        private ElectronicSignatureDefinitions electronicSignatureDefinitions;

        /// <summary>
        /// The groups
        /// </summary>
        private AuthorisationGroups groups = new AuthorisationGroups();

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleXmlAuthorisation" /> class.
        /// </summary>
        /// <param name="container">The DI container from where this object is obtaining its dependendencies .</param>
        /// <exception cref="ArgumentNullException">container</exception>
        public SimpleXmlAuthorisation(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            // The field is typed as IConfigurationGateway while the container is asked for
            // IConfigurationFilesGateway; every read and write of groups and definitions goes
            // through this instance.
            this.configurationFilesGateway = container.Resolve<IConfigurationFilesGateway>();
        }

        #region Properties

        /// <summary>
        /// Gets the configuration files gateway.
        /// </summary>
        /// <value>The configuration files gateway.</value>
        private IConfigurationGateway ConfigurationFilesGateway
        {
            get { return this.configurationFilesGateway; }
        }

        #endregion Properties

        #region Methods

        #region Public Methods

        /// <summary>
        /// This initializes the authorisation object.
        /// </summary>
        public void Initialise()
        {
            try
            {
                // Groups are assigned before the definitions are read, so if a later read throws,
                // this instance keeps the new groups while isInitialized stays false and the
                // permission checks keep refusing to run.
                this.groups = this.ConfigurationFilesGateway.ReadAuthorisationGroups();
                this.authorisationDefinitions = this.ConfigurationFilesGateway.ReadAuthorisationDefinitions();
                this.electronicSignatureDefinitions = this.ConfigurationFilesGateway.ReadSignatureDefinitions();
            }
            catch (Exception x)
            {
                Logger.Error("Failed to initialize simple xml authorisation.", x);
                throw;
            }

            // Set only after all three reads succeed; CanUserPerformOperation and
            // CanUserSignDocument depend on this flag, but the list, create, update and remove
            // methods do not check it.
            this.isInitialized = true;
        }

        /// <summary>
        /// This method determines whether the given <paramref name="operation" /> is allowed to perform on the defined <paramref name="definition" /> by a user of the given <paramref name="userGroupId" />
        /// </summary>
        /// <param name="userGroupId">The id of the authorisation group that a user belongs to.</param>
        /// <param name="definition">The id of an authorisation definition.</param>
        /// <param name="operation">The id of an authorisation operation.</param>
        /// <returns>True if the permission is allowed</returns>
        ///   <exception cref="Exception">This object was not initialized.</exception>
        /// <exception cref="System.ArgumentException">
        /// </exception>
        ///
        public bool CanUserPerformOperation(string userGroupId, string definition, string operation)
        {
            if (!this.isInitialized)
            {
                throw new Exception("This object was not initialized.");
            }

            if (string.IsNullOrEmpty(userGroupId))
            {
                throw new ArgumentException(EmptyStringArgumentMessage, "userGroupId");
            }

            if (string.IsNullOrEmpty(definition))
            {
                throw new ArgumentException(EmptyStringArgumentMessage, "definition");
            }

            if (string.IsNullOrEmpty(operation))
            {
                throw new ArgumentException(EmptyStringArgumentMessage, "operation");
            }

            // SingleOrDefault throws if two groups match the same id, so group ids are expected to
            // be unique in the configuration.
            var authorisationGroupsGroup = this.groups.Group.SingleOrDefault(group => StringEqualityChecks.AreEqual(group.Id, userGroupId));

            if (authorisationGroupsGroup == null)
            {
                // An unknown group, definition or operation denies permission rather than
                // throwing.
                return false;
            }

            var authorisationGroupsGroupDefinition = authorisationGroupsGroup.Definition.SingleOrDefault(groupDefinition => StringEqualityChecks.AreEqual(groupDefinition.Id, definition));

            if (authorisationGroupsGroupDefinition == null)
            {
                return false;
            }

            var authorisationGroupsGroupDefinitionOperation = authorisationGroupsGroupDefinition.Operation.SingleOrDefault(groupOperation => StringEqualityChecks.AreEqual(groupOperation.Id, operation));

            // The operation must be both listed and set to true; a listed operation whose value is
            // false is still denied.
            return authorisationGroupsGroupDefinitionOperation != null && authorisationGroupsGroupDefinitionOperation.Value;
        }

        /// <summary>
        /// Gets the list of available authorisation group names that can be obtained by <see cref="GetAuthorisationGroupDetails" />.
        /// </summary>
        /// <returns>The group names collection</returns>
        public IEnumerable<AuthorisationGroupTitle> GetAvailableAuthorisationGroups()
        {
            // ToList takes a snapshot, so later changes to the groups do not show up in a list
            // that was already returned.
            return this.groups.Group.Select(group => new AuthorisationGroupTitle(group.Id, group.Name, group.Description)).ToList();
        }

        /// <summary>
        /// Gets the details of an authorisation group
        /// </summary>
        /// <param name="groupId">The authorisation group id</param>
        /// <returns>
        /// Returns the authorisation group or null if not found
        /// </returns>
        public AuthorisationGroup GetAuthorisationGroupDetails(string groupId)
        {
            // Unlike the other lookups, this one tolerates a null group array and takes the first
            // match when ids repeat.
            var authorisationGroupsGroup = this.groups.Group?.FirstOrDefault(group => StringEqualityChecks.AreEqual(group.Id, groupId));

            return authorisationGroupsGroup == null ? null : authorisationGroupsGroup.Convert(this.authorisationDefinitions);
        }

        /// <summary>
        /// Creates an 'empty' authorisation group template.
        /// </summary>
        /// <returns>The authorisation group template</returns>
        public AuthorisationGroup BuildGroupTemplate()
        {
            // A new template gets a fresh GUID id and "Review" as its only protocol and results
            // signing reason, which CanUserSignDocument treats as a one-item comma list.
            var authorisationGroupsGroup = new AuthorisationGroupsGroup
            {
                Id = Guid.NewGuid().ToString(),
                SigningRightsProtocol = "Review",
                SigningRightsResults = "Review"
            };

            return authorisationGroupsGroup.Convert(this.authorisationDefinitions);
        }

        /// <summary>
        /// Creates an authorisation group. If an authorisation group is created that defines a name of an already existing group a <see cref="InvalidOperationException" /> will be thrown
        /// </summary>
        /// <param name="authorisationGroup">The authorisation group.</param>
        /// <exception cref="InvalidOperationException">The exception that is thrown when the group name must not be empty or if a group already exists with the same name or if the given name is reserved</exception>
        public void CreateAuthorisationGroup(AuthorisationGroup authorisationGroup)
        {
            // Validation runs before the group is added, so a duplicate or reserved name leaves
            // both the in-memory list and the file unchanged.
            this.ValidateAuthorisationGroup(authorisationGroup);

            var authorisationGroupsGroup = authorisationGroup.Convert(this.authorisationDefinitions);

            var authorisationGroups = this.groups;
            var authorisationGroupsGroups = this.groups.Group;
            var arrayRowEmpty = new AuthorisationGroupsGroup[1];
            arrayRowEmpty[0] = authorisationGroupsGroup;
            // Union also removes duplicates by the equality of AuthorisationGroupsGroup. A new
            // array is assigned rather than changing the old one in place.
            authorisationGroups.Group = authorisationGroupsGroups.Union(arrayRowEmpty).ToArray();

            // Each change writes the whole group set back through the gateway straight away.
            this.WriteAuthorisationGroups();
        }

        /// <summary>
        /// Updates an existing authorisation group.
        /// </summary>
        /// <param name="authorisationGroup">The authorisation group.</param>
        /// <exception cref="InvalidOperationException">Authorisation group does not exist</exception>
        public void UpdateAuthorisationGroup(AuthorisationGroup authorisationGroup)
        {
            // Groups are matched by id, so a group can be renamed; the name check that follows
            // skips the group's own id.
            var authorisationGroupsGroup = this.groups.Group.SingleOrDefault(group => StringEqualityChecks.AreEqual(group.Id, authorisationGroup.Id));

            if (authorisationGroupsGroup == null)
            {
                throw new InvalidOperationException("Authorisation group does not exist");
            }

            this.ValidateAuthorisationGroup(authorisationGroup);

            var groupIndex = Array.IndexOf(this.groups.Group, authorisationGroupsGroup);

            // The stored entry is replaced in the same position, so the order of groups in the
            // written file is kept.
            this.groups.Group[groupIndex] = authorisationGroup.Convert(this.authorisationDefinitions);

            this.WriteAuthorisationGroups();
        }

        /// <summary>
        /// Removes the authorisation group by name.
        /// </summary>
        /// <exception cref="InvalidOperationException">Authorisation group does not exist</exception>
        /// <param name="groupName">The group name.</param>
        public void RemoveAuthorisationGroup(string groupName)
        {
            var addGroups = this.groups.Group.ToList();

            // Removal is by name, not by id; names are unique only as far as
            // ValidateAuthorisationGroup enforces it.
            var removeAssayGroups = addGroups.SingleOrDefault(group => StringEqualityChecks.AreEqual(group.Name, groupName));

            if (removeAssayGroups == null)
            {
                throw new InvalidOperationException("Authorisation group does not exist");
            }

            // The result is not used; Remove cannot fail here because the item was just found in
            // this same list.
            var removeAssayGroupsSuccess = addGroups.Remove(removeAssayGroups);

            this.groups.Group = addGroups.ToArray();
            this.WriteAuthorisationGroups();
        }

        /// <summary>
        /// Determines whether the user of the specified authorisation group can apply an electronic signature, using the speicified <paramref name="reasonId" />.
        /// </summary>
        /// <param name="userGroupId">The id of the authorisation group that a user belongs to.</param>
        /// <param name="reasonId">The reason id to be used for the electronic signature .</param>
        /// <param name="isProtocol">if set to <c>true</c> [is protocol] otherwise the it's results signing authorisation.</param>
        /// <returns>
        ///   <c>true</c> if the user can apply an electronic signature with the reason <paramref name="reasonId" />.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        /// <exception cref="Exception">This object was not initialized</exception>
        public bool CanUserSignDocument(string userGroupId, string reasonId, bool isProtocol)
        {
            if (!this.isInitialized)
            {
                throw new Exception("This object was not initialized");
            }

            if (string.IsNullOrEmpty(userGroupId))
            {
                throw new ArgumentException(EmptyStringArgumentMessage, "userGroupId");
            }

            if (string.IsNullOrEmpty(reasonId))
            {
                throw new ArgumentException(EmptyStringArgumentMessage, "reasonId");
            }

            var group = this.groups.Group.SingleOrDefault(signingGroup => StringEqualityChecks.AreEqual(signingGroup.Id, userGroupId));

            if (group == null)
            {
                return false;
            }

            // Signing rights are stored as a comma-separated list of reason ids, for example
            // "Review,Approve".
            var rights = isProtocol ? group.SigningRightsProtocol : group.SigningRightsResults;

            // The check is ordinal and case-sensitive, and entries are not trimmed. With "Review,
            // Approve", the reason "Approve" does not match because the stored entry keeps its
            // leading space.
            return !string.IsNullOrEmpty(rights) && rights.Split(new[] { ',' }).Contains(reasonId, StringComparer.Ordinal);
        }

        /// <summary>
        /// Gets the electronic signatures definitions.
        /// </summary>
        /// <returns>The definitions</returns>
        public ElectronicSignatureDefinitions GetElectronicSignaturesDefinitions()
        {
            // This returns the instance held here, not a copy, and it is null before Initialise
            // has run.
            return this.electronicSignatureDefinitions;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Validates the authorisation group.
        /// </summary>
        /// <param name="authorisationGroup">The authorisation group.</param>
        /// <exception cref="InvalidOperationException">
        /// Group name must not be empty
        /// or
        /// Authorisation group with the same name already exists
        /// or
        /// The given authorisation group name is reserved
        /// </exception>
        private void ValidateAuthorisationGroup(AuthorisationGroup authorisationGroup)
        {
            if (string.IsNullOrEmpty(authorisationGroup.Name))
            {
                throw new InvalidOperationException("Group name must not be empty");
            }

            // A clash counts only when the name matches and the id differs, so updating a group
            // without changing its name passes.
            if (this.groups.Group.Any(group => StringEqualityChecks.AreEqual(group.Name, authorisationGroup.Name) && StringInequalityChecks.IsNotEqual(group.Id, authorisationGroup.Id)))
            {
                throw new InvalidOperationException("Authorisation group with the same name already exists");
            }

            // "None" is reserved. This check runs after the duplicate check, so a stored group
            // already named "None" is reported as a duplicate instead.
            if (StringEqualityChecks.AreEqual(authorisationGroup.Name, "None"))
            {
                throw new InvalidOperationException("The given authorisation group name is reserved and can not be applied");
            }
        }

        /// <summary>
        /// Writes the authorisation groups.
        /// </summary>
        private void WriteAuthorisationGroups()
        {
            this.ConfigurationFilesGateway.WriteAuthorisationGroups(this.groups);
        }

        #endregion Private Methods

        #endregion Methods
    }
}
