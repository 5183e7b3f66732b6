using System.Collections.Generic;
using System.Linq;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.SecurityManagement.Transactions
{
    /// <summary>
    /// Queues saved security options and passes them to the inner worker only when changes are
    /// committed.
    /// </summary>
    public class TransactionSecurityOptionsManagement
        : ISecurityOptionsManagement
    {
        private readonly List<SecurityOptionsAction> _modifications = new List<SecurityOptionsAction>();

        /// <summary>
        /// Defines the inner worker that is called when the commit changed method is called.
        /// </summary>
        private readonly ISecurityOptionsManagement _workerInstance;

        /// <summary>
        /// Flagged to true when changes have been pushed as a result of a commit
        /// operation.
        /// </summary>
        private bool _hasSubmittedChanges;

        public bool HasSubmittedChanges
        {
            get => _hasSubmittedChanges;
            private set => _hasSubmittedChanges = value;
        }

        /// <summary>
        /// Determines whether changes are queued
        /// </summary>
        public bool HasPendingChanges => _modifications.Count > 0;

        public bool PasswordManagement => _workerInstance.PasswordManagement;

        /// <summary>
        /// Default constructor specifying the inner security options management instance.
        /// </summary>
        /// <param name="workerInstance"></param>
        public TransactionSecurityOptionsManagement(ISecurityOptionsManagement workerInstance)
        {
            // No null check is made, so a null worker fails on first use.
            _workerInstance = workerInstance;
        }

        public ISecurityOptions GetOptions()
        {
            // While changes are queued, the latest saved options are returned, matching what a
            // commit would leave in place.
            if(HasPendingChanges)
            {
                return _modifications.Last().GetSecurityOptions();
            }
            return _workerInstance.GetOptions();
        }

        public void SaveOptions(ISecurityOptions securityOptions)
        {
            _modifications.Add(new SecurityOptionsAction(securityOptions));
        }

        public void CommitChanges()
        {
            foreach (var modification in _modifications)
            {
                modification.Commit(_workerInstance);
                // Set inside the loop, so an empty queue leaves the flag unchanged.
                HasSubmittedChanges = true;
            }

            // Every queued save is sent in order, so the inner worker receives each one and ends
            // with the last.
            _modifications.Clear();
        }

        public void ResetChanges()
        {
            _modifications.Clear();
        }

        public void Initialize(bool passwordManagement)
        {
        }
    }
}
