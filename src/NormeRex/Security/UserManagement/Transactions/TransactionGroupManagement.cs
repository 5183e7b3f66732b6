using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Interfaces.Security;

namespace NormeRex.Security.UserManagement.Transactions
{
    /// <summary>
    /// Defines a transaction versioning wrapper for an authorisation management interface
    /// </summary>
    public class TransactionGroupManagement : IAuthorisation
    {
        private const string NonEmptyStringArgFormat = "The given value must be a non-empty string";

        private readonly IAuthorisation _authorisation;
        private readonly Func<IEnumerable<AuthorisationGroup>, string> _validator;

        /// <summary>
        /// Defines if the instance has been changed
        /// </summary>
        public bool Changed { get; private set; }

        private readonly List<AuthorisationGroup> _trackedGroups = new List<AuthorisationGroup>();
        private readonly List<GroupTransaction> _transactions = new List<GroupTransaction>();

        /// <summary>
        /// Creates the object
        /// </summary>
        /// <param name="authorisation">IAuthorisation</param>
        /// <param name="validator">Func</param>
        public TransactionGroupManagement(IAuthorisation authorisation, Func<IEnumerable<AuthorisationGroup>, string> validator)
        {
            _authorisation = authorisation;
            _validator = validator;

            // The wrapped store must already be able to list groups here, because the snapshot is
            // taken during construction.
            Reset();
        }

        #region IAuthorisation Members

        /// <summary>
        /// Prepares the Manager to handle authorisation
        /// </summary>
        /// <param name="groupsConfig">string</param>
        /// <param name="definitionsConfig">string</param>
        public void Initialise(string groupsConfig, string definitionsConfig)
        {
            // The tracked list is reloaded so it matches the newly loaded configuration.
            _authorisation.Initialise(groupsConfig, definitionsConfig);
            Reset();
        }

        /// <summary>
        /// Retrieves the operation permission bit
        /// </summary>
        /// <param name="userGroupId">string</param>
        /// <param name="definition">string</param>
        /// <param name="operation">string</param>
        /// <returns>bool</returns>
        public bool CanUserPerformOperation(string userGroupId, string definition, string operation)
        {
            if (string.IsNullOrEmpty(userGroupId))
            {
                throw new ArgumentException(NonEmptyStringArgFormat, "userGroupId");
            }

            if(string.IsNullOrEmpty(definition))
            {
                throw new ArgumentException(NonEmptyStringArgFormat, "definition");
            }

            if (string.IsNullOrEmpty(operation))
            {
                throw new ArgumentException(NonEmptyStringArgFormat, "operation");
            }

            // Lookups read the tracked list, so answers include uncommitted staged changes.
            AuthorisationGroup group = _trackedGroups.SingleOrDefault(o => o.Id.Equals(userGroupId));
            if(group==null)
            {
                return false;
            }
            
            AuthorisationDefinition authDef = group.Definitions.SingleOrDefault(o => o.Id.Equals(definition));
            if (authDef == null)
            {
                return false;
            }

            AuthorisationOperation authOp = authDef.Operations.SingleOrDefault(o => o.Id.Equals(operation));
            // A missing operation and an operation set to false both deny.
            return authOp!=null && authOp.Value;
        }

        /// <summary>
        /// Retrieves the titles of the available authorisation groups
        /// </summary>
        /// <returns>IEnumerable</returns>
        public IEnumerable<AuthorisationGroupTitle> GetAvailableAuthorisationGroups()
        {
            return _trackedGroups.Select(o => new AuthorisationGroupTitle(o.Id, o.Name, o.Description))
                .ToList();
        }

        /// <summary>
        /// Retrieves the details of the given authorisation group id
        /// </summary>
        /// <param name="groupId">string</param>
        /// <returns>AuthorisationGroup</returns>
        public AuthorisationGroup GetAuthorisationGroupDetails(string groupId)
        {
            return _trackedGroups.SingleOrDefault(o => o.Id.Equals(groupId));
        }

        /// <summary>
        /// Returns a template that can be used to create a new group
        /// </summary>
        /// <returns></returns>
        public AuthorisationGroup BuildGroupTemplate()
        {
            return _authorisation.BuildGroupTemplate();
        }

        /// <summary>
        /// Creates a new authorisation group
        /// </summary>
        /// <param name="authorisationGroup">AuthorisationGroup</param>
        public void CreateAuthorisationGroup(AuthorisationGroup authorisationGroup)
        {
            // Validation runs before any mutation, so a rejected group leaves both the tracked
            // list and the queue unchanged.
            ValidateGroup(authorisationGroup);

            //at this point, valid group, we can store and create a transaction
            _trackedGroups.Add(authorisationGroup);
            // The transaction gets a deep copy, so later edits to the tracked instance the caller
            // still holds cannot change what Commit sends upstream.
            _transactions.Add(GroupTransaction.BuildCreationTransaction(authorisationGroup.DeepClone()));
        }

        /// <summary>
        /// Updates an existing authorisation group
        /// </summary>
        /// <param name="authorisationGroup">AuthorisationGroup</param>
        public void UpdateAuthorisationGroup(AuthorisationGroup authorisationGroup)
        {
            ValidateGroup(authorisationGroup);

            //if we locate a tracked object we do the update
            AuthorisationGroup existing = _trackedGroups.SingleOrDefault(o => o.Id.Equals(authorisationGroup.Id));
            if(existing==null)
            {
                throw new InvalidOperationException("Authorisation group does not exist");
            }
            int index = _trackedGroups.IndexOf(existing);
            // Replacing at the same index keeps the group's position in the listing order.
            _trackedGroups[index] = authorisationGroup;
            _transactions.Add(GroupTransaction.BuildUpdateTransaction(authorisationGroup.DeepClone()));
        }

        /// <summary>
        /// Removes the authorisation group that matches the given name
        /// </summary>
        /// <param name="groupName">string</param>
        public void RemoveAuthorisationGroup(string groupName)
        {
            // ValidateGroup keeps tracked names unique, so at most one group matches.
            AuthorisationGroup existing = _trackedGroups.SingleOrDefault(o => o.Name.Equals(groupName));
            if (existing == null)
            {
                throw new InvalidOperationException("Authorisation group does not exist");
            }
            
            bool result = _trackedGroups.Remove(existing);
            // The removal is queued by name, not id, so Commit relies on the wrapped store
            // resolving the same name.
            _transactions.Add(GroupTransaction.BuildRemoveTransaction(groupName));
        }

        /// <summary>
        /// Validates the given group
        /// </summary>
        /// <param name="authorisationGroup">AuthorisationGroup</param>
        public void ValidateGroup(AuthorisationGroup authorisationGroup)
        {
            if(string.IsNullOrEmpty(authorisationGroup.Name))
            {
                throw new InvalidOperationException("Group name must not be empty");
            }

            // A name clash with the group's own id is allowed, so an update that keeps its name
            // passes. The comparison is case-sensitive.
            if(_trackedGroups.Any(o => o.Name.Equals(authorisationGroup.Name) && !o.Id.Equals(authorisationGroup.Id)))
            {
                throw new InvalidOperationException("Authorisation group with the same name already exists");
            }

            // Only the exact, case-sensitive name "None" is rejected.
            if(authorisationGroup.Name.Equals("None"))
            {
                throw new InvalidOperationException("The given authorisation group name is reserved and can not be applied");
            }
        }

        /// <summary>
        /// Validates the state of the whole collection
        /// </summary>
        /// <returns>string</returns>
        public string Validate()
        {
            // The validator sees the staged view, including uncommitted changes.
            return _validator(_trackedGroups);
        }

        /// <summary>
        /// Commits any changes upstream
        /// </summary>
        public void Commit()
        {
            // Transactions replay in staging order, so a create followed by an update or removal
            // of the same group reaches the store in that sequence. If Apply throws part way, only
            // the transactions not yet sent remain queued.
            while(_transactions.Any())
            {
                _transactions[0].Apply(_authorisation);
                _transactions.RemoveAt(0);
                // Changed is sticky: once a commit has applied any transaction, later empty commits
                // leave it true.
                Changed = true;
            }
        }

        /// <summary>
        /// Performs a soft reset against all tracked authorisation changes 
        /// </summary>
        public void Reset()
        {
            _transactions.Clear();

            // Staged transactions are dropped, and the tracked list is rebuilt from the wrapped
            // store's committed details for each listed group.
            List<AuthorisationGroup> groups = _authorisation.GetAvailableAuthorisationGroups()
                .Select(o => _authorisation.GetAuthorisationGroupDetails(o.Id)).ToList();

            _trackedGroups.Clear();
            _trackedGroups.AddRange(groups);
        }

        #endregion
    }
}
