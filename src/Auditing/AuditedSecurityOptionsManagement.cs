/*
 * Wraps another security-options service so that reads and Initialize pass straight through, while
 * SaveOptions also records an audit entry. The save is delegated first and the entry is recorded
 * afterwards. The entry text lists the saved values, and the password-related values appear only
 * when the wrapped service reports password management as on.
 */
namespace Auditing
{
    using System;
    using System.Globalization;
    using System.Text;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.SecurityManagement;

    internal class AuditedSecurityOptionsManagement : AuditingServiceBase, ISecurityOptionsManagement
    {
        /// <summary>
        /// Wrapped service that does the real work; the constructor rejects null, so it is always
        /// set.
        /// </summary>
        private readonly ISecurityOptionsManagement core;

        public AuditedSecurityOptionsManagement(
            ISecurityOptionsManagement core,
            IAuditTrail auditTrail,
            CurrentUser user)
            : base(auditTrail, user)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            this.core = core;
        }

        public bool PasswordManagement => core.PasswordManagement;


        public ISecurityOptions GetOptions()
        {
            return core.GetOptions();
        }

        public void Initialize(bool passwordManagement)
        {
            core.Initialize(passwordManagement);
        }

        public void SaveOptions(ISecurityOptions securityOptions)
        {
            core.SaveOptions(securityOptions);
            // Runs only after the wrapped save returns, so a save that throws leaves no audit
            // entry.
            RecordAudit("SaveSecurityOptions", ActionOptionsToString(securityOptions));
        }

        /// <summary>
        /// Builds "Name=value" pairs with invariant-culture numbers. For example, with password
        /// management on it gives
        /// "FailedLoginAttemptsCount=3;PasswordAging=90;PasswordHistoryCount=5;PasswordMinLength=8;SessionDuration=30",
        /// and with it off only "SessionDuration=30". The last pair has no trailing semicolon.
        /// </summary>
        private string ActionOptionsToString(ISecurityOptions securityOptions)
        {
            var stringBuilder = new StringBuilder();

            if (core.PasswordManagement)
            {
                stringBuilder
                    .Append("FailedLoginAttemptsCount=" + securityOptions.FailedLoginAttemptsCount.ToString(CultureInfo.InvariantCulture) + ";")
                    .Append("PasswordAging=" + securityOptions.PasswordAging.ToString(CultureInfo.InvariantCulture) + ";")
                    .Append("PasswordHistoryCount=" + securityOptions.PasswordHistoryCount.ToString(CultureInfo.InvariantCulture) + ";")
                    .Append("PasswordMinLength=" + securityOptions.PasswordMinLength.ToString(CultureInfo.InvariantCulture) + ";");
            }

            stringBuilder
                .Append("SessionDuration=" + securityOptions.SessionDuration.ToString(CultureInfo.InvariantCulture));

            return stringBuilder.ToString();
        }
    }
}
