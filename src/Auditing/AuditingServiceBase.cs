using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.SecurityManagement;

namespace Auditing
{
    /// <summary>
    /// Base for services that wrap a core and record audit entries against the current user.
    /// </summary>
    internal abstract class AuditingServiceBase
    {
        /// <summary>
        /// Reference for the audit trail
        /// </summary>
        private readonly IAuditTrail auditTrail;

        /// <summary>
        /// Cache for the current user
        /// </summary>
        private readonly CurrentUser currentUser;

        /// <summary>
        /// Constructor for the option
        /// </summary>
        /// <param name="auditTrail">Audit trail core used to store entries</param>
        /// <param name="currentUser">Current user cache</param>
        protected AuditingServiceBase(IAuditTrail auditTrail, CurrentUser currentUser)
        {
            // The audit trail may be null. In that case auditing is switched off rather than
            // treated as an error.
            this.auditTrail = auditTrail;
            // A current user is required, because every recorded entry needs an identity.
            this.currentUser = currentUser ?? throw new System.ArgumentNullException(nameof(currentUser));
        }

        /// <summary>
        /// Property for the audit trail core
        /// </summary>
        private IAuditTrail AuditTrail => auditTrail;

        /// <summary>
        /// Property for the current user
        /// </summary>
        private CurrentUser CurrentUser => currentUser;

        /// <summary>
        /// Property which gets the actual user identity
        /// </summary>
        private string IdentityName => CurrentUser.IdentityName;

        /// <summary>
        /// Property which gets the current identity of the user
        /// </summary>
        private string UserId => CurrentUser.UserId;

        /// <summary>
        /// Creates an audit trail entry for the current user
        /// </summary>
        /// <param name="action">Action performed</param>
        /// <param name="notes">Notes</param>
        protected void RecordAudit(string action, string notes)
        {
            IAuditTrail trail = AuditTrail;
            // With no audit trail, recording silently does nothing, and the wrapped operation is
            // still considered done.
            if (trail == null) return;

            // Identity name and user id are read from the cache at record time, not at
            // construction.
            trail.AddEntry(IdentityName, UserId, action, notes);
        }
    }
}
