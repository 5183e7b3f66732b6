/*
 * Keeps a local copy of the authorisation groups from the inner IAuthorisation worker and queues
 * every create, update and remove as a GroupChange instead of passing it on at once. Lookups and
 * permission checks read the local copy, so they already show uncommitted edits, while template
 * building and signature queries go straight to the worker. Commit replays the queue on the worker
 * in the order the calls were made. Reset, which the constructor and Initialise also run, drops
 * the queue and reloads the copy from the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Auditing;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.SecurityManagement.Transactions
{
    public class TransactionGroupManagement :
        IAuthorisation
    {
        /// <summary>
        /// Changes in call order; Commit applies them first in, first out.
        /// </summary>
        private readonly List<GroupChange> _modifications = new List<GroupChange>();

        /// <summary>
        /// The local list, as it is cached and modified prior to submitting.
        /// </summary>
        private readonly List<AuthorisationGroup> _authorisationGroups = new List<AuthorisationGroup>();

        /// <summary>
        /// The authorisation worker required for the management operations.
        /// </summary>
        private readonly IAuthorisation _authorisation;

        /// <summary>
        /// Performs validation on the authorisation group configuration collection.
        /// </summary>
        private readonly GroupCollectionValidator _collectionValidator;

        /// <summary>
        /// Flagged to true when changes have been pushed as a result of a commit
        /// operation.
        /// </summary>
        private bool _hasSubmittedChanges;

        /// <summary>
        /// Represents the list of transactions required for updates/inserts/deletes, executed
        /// on the commit method.
        /// </summary>
        internal IEnumerable<GroupChange> PendingChanges =>
            _modifications;

        /// <summary>
        /// Shows the cached list, so it includes edits that have not been committed.
        /// </summary>
        internal IEnumerable<AuthorisationGroup> Groups =>
            _authorisationGroups;

        /// <summary>
        /// Only Commit sets this to true, and Reset leaves it unchanged.
        /// </summary>
        public bool HasSubmittedChanges
        {
            get => _hasSubmittedChanges;
            private set => _hasSubmittedChanges = value;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="authorisation">The worker.</param>
        /// <param name="validator">The validator.</param>
        public TransactionGroupManagement(
            IAuthorisation authorisation,
            GroupCollectionValidator validator)
        {
            _authorisation = authorisation ?? throw new ArgumentNullException(nameof(authorisation));
            _collectionValidator = validator ?? throw new ArgumentNullException(nameof(validator));
            // Loads the cache at construction, so the worker must be able to list its groups by
            // then.
            Reset();
        }

        public void Initialise()
        {
            // The worker is initialised before the reload so that the cache matches its new state;
            // any queued changes are dropped.
            _authorisation.Initialise();
            Reset();
        }

        public bool CanUserPerformOperation(
            string userGroupId,
            string definition,
            string operation)
        {
            const string ArgumentExceptionMessage = "The given value must be a non-empty string";

            if (string.IsNullOrEmpty(userGroupId))
            {
                throw new ArgumentException(
                    ArgumentExceptionMessage,
                    nameof(userGroupId));
            }

            if (string.IsNullOrEmpty(definition))
            {
                throw new ArgumentException(
                    ArgumentExceptionMessage,
                    nameof(definition));
            }

            if (string.IsNullOrEmpty(operation))
            {
                throw new ArgumentException(
                    ArgumentExceptionMessage,
                    nameof(operation));
            }

            // SingleOrDefault throws if two cached groups share the Id; an unknown Id gives null,
            // and the next step turns that into false rather than an exception.
            var group = _authorisationGroups
                .SingleOrDefault(a => string.Equals(a.Id, userGroupId));

            var foundDefinition = group
                ?.Definitions
                .SingleOrDefault(a => string.Equals(a.Id, definition));

            if (foundDefinition == null)
            {
                return false;
            }

            var foundOperation = foundDefinition
                .Operations
                .SingleOrDefault(a => string.Equals(a.Id, operation));

            // A missing operation, or one with no Value, counts as not allowed.
            return foundOperation?.Value ?? false;
        }

        public IEnumerable<AuthorisationGroupTitle> GetAvailableAuthorisationGroups()
        {
            // ToList returns a snapshot built from the cache, so newly created but uncommitted
            // groups are listed.
            return _authorisationGroups
                .Select(a => new AuthorisationGroupTitle(
                    a.Id,
                    a.Name,
                    a.Description))
                .ToList();
        }

        public AuthorisationGroup GetAuthorisationGroupDetails(string groupId)
        {
            // Returns the cached instance itself, so editing it changes the cache without queuing
            // any change.
            return _authorisationGroups
                .SingleOrDefault(a => string.Equals(a.Id, groupId));
        }

        public AuthorisationGroup BuildGroupTemplate()
        {
            // Not served from the cache; the worker builds the template.
            return _authorisation.BuildGroupTemplate();
        }

        public void CreateAuthorisationGroup(AuthorisationGroup authorisationGroup)
        {
            ValidateGroup(authorisationGroup);

            // The cache keeps the caller's instance, while the queue holds what DeepClone returns.
            _authorisationGroups.Add(authorisationGroup);
            _modifications.Add(GroupChange.ForCreate(
                authorisationGroup.DeepClone()));
        }

        public void UpdateAuthorisationGroup(AuthorisationGroup authorisationGroup)
        {
            ValidateGroup(authorisationGroup);

            // Looked up by Id; ValidateGroup has already allowed a group that keeps its own name.
            var foundIdGroup = _authorisationGroups
                .SingleOrDefault(a => string.Equals(a.Id, authorisationGroup.Id));

            if (foundIdGroup == null)
            {
                throw new InvalidOperationException(
                    "Authorisation group does not exist");
            }

            var authorisationGroupIndex = _authorisationGroups
                .IndexOf(foundIdGroup);

            // Replacing at the same index keeps the list order unchanged.
            _authorisationGroups[authorisationGroupIndex] = authorisationGroup;
            _modifications.Add(GroupChange.ForUpdate(
                authorisationGroup.DeepClone()));
        }

        public void RemoveAuthorisationGroup(string groupName)
        {
            // Matched by Name, not Id, and the same string is what gets queued for Commit.
            var foundAuthorisationGroup = _authorisationGroups
                .SingleOrDefault(a => string.Equals(a.Name, groupName));

            if (foundAuthorisationGroup == null)
            {
                throw new InvalidOperationException(
                    "Authorisation group does not exist");
            }

            var removalStatus = _authorisationGroups.Remove(foundAuthorisationGroup);
            _modifications.Add(GroupChange.ForRemove(groupName));
        }

        public bool CanUserSignDocument(string userGroupId, string reasonId, bool isProtocol)
        {
            // Answered by the worker, so queued changes do not affect the result.
            return _authorisation.CanUserSignDocument(
                userGroupId,
                reasonId,
                isProtocol);
        }

        public ElectronicSignatureDefinitions GetElectronicSignaturesDefinitions()
        {
            return _authorisation.GetElectronicSignaturesDefinitions();
        }

        public void ValidateGroup(AuthorisationGroup authorisationGroup)
        {
            // A null group makes the ?. yield null, so it fails here with the empty-name message.
            if (string.IsNullOrEmpty(authorisationGroup?.Name))
            {
                throw new InvalidOperationException(
                    "Group name must not be empty");
            }

            // Only another group, one with a different Id, counts as a clash; for example,
            // updating group 1 named "A" while keeping the name "A" passes.
            var hasDuplicateName = _authorisationGroups
                .Any(a => string.Equals(a.Name, authorisationGroup.Name)
                          && !string.Equals(a.Id, authorisationGroup.Id));

            if (hasDuplicateName)
            {
                throw new InvalidOperationException(
                    "Authorisation group with the same name already exists");
            }

            // The comparison is case-sensitive, so "None" is rejected but "none" is not.
            if(string.Equals(authorisationGroup.Name, "None"))
            {
                throw new InvalidOperationException(
                    $"The given authorisation group name is reserved and can not be applied");
            }
        }

        public string Validate()
        {
            // The validator sees the whole cached list, pending edits included, and its string is
            // returned as is.
            return _collectionValidator(_authorisationGroups);
        }

        public void Commit()
        {
            while (_modifications.Any())
            {
                // If Apply throws part way, the changes already sent stay applied and only the
                // changes not yet sent remain queued.
                _modifications[0].Apply(_authorisation);
                _modifications.RemoveAt(0);
                // Set after each change is applied, so it becomes true as soon as the first one
                // succeeds; the cache is not reloaded afterwards.
                HasSubmittedChanges = true;
            }
        }

        public void Reset()
        {
            // The queue is cleared first, so pending changes are lost even if the reload below
            // throws.
            _modifications.Clear();
            // Fetches the details for each listed title and finishes the list before the cache is
            // cleared, so a failure here leaves the old cache in place.
            var authorisationGroups = _authorisation.GetAvailableAuthorisationGroups()
                .Select(a => _authorisation.GetAuthorisationGroupDetails(a.Id))
                .ToList();

            _authorisationGroups.Clear();
            _authorisationGroups.AddRange(authorisationGroups);
        }
    }
}
