/*
 * Wraps another security-options manager so that saves are recorded in an audit trail under one
 * fixed user name, while reads pass straight through. The constructor rejects a null worker, a
 * null audit trail and a null or empty user name, so later calls can use all three without checks.
 * SaveOptions hands the options to the worker first and only then adds an audit entry whose
 * description is built from the same options object.
 */
using NormeRex.PlugIns.Interfaces.Security;

using System;
using System.Globalization;
using System.Text;

namespace NormeRex.Security.SecurityManagement
{
    public class SecurityOptionsManagementProxy : ISecurityOptionsManagement
    {
        private readonly ISecurityOptionsManagement _workerInstance;
        private readonly IAuditTrail _auditTrail;
        private readonly string _userName;

        public SecurityOptionsManagementProxy(ISecurityOptionsManagement workerInstance, IAuditTrail auditTrail,
            string userName)
        {
            if (workerInstance == null)
            {
                throw new ArgumentNullException("workerInstance");
            }
            if (auditTrail == null)
            {
                throw new ArgumentNullException("auditTrail");
            }
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("Correct non-empty username is required", "userName");
            }
            _workerInstance = workerInstance;
            _auditTrail = auditTrail;
            _userName = userName;
        }

        public ISecurityOptions GetOptions()
        {
            return _workerInstance.GetOptions();
        }

        public void SaveOptions(ISecurityOptions securityOptions, bool passwordManagement)
        {
            // The worker save runs before the audit entry, so if it throws, the exception
            // propagates and no entry is written.
            _workerInstance.SaveOptions(securityOptions, passwordManagement);
            _auditTrail.AddEntry(_userName, "SaveSecurityOptions", GetDescription(securityOptions, passwordManagement));
        }

        /// <summary>
        /// Builds semicolon-separated name=value pairs, with the four password fields only when
        /// passwordManagement is true; for example, with passwordManagement false and a session
        /// duration of 30, the result is SessionDuration=30.
        /// </summary>
        private string GetDescription(ISecurityOptions securityOptions, bool passwordManagement)
        {
            var sb = new StringBuilder();
            if (passwordManagement)
            {
                // Invariant culture keeps the numbers in the audit text the same whatever the
                // current culture is.
                sb.Append("FailedLoginAttemptsCount=" + securityOptions.FailedLoginAttemptsCount.ToString(CultureInfo.InvariantCulture) + ";");
                sb.Append("PasswordAging=" + securityOptions.PasswordAging.ToString(CultureInfo.InvariantCulture) + ";");
                sb.Append("PasswordHistoryCount=" + securityOptions.PasswordHistoryCount.ToString(CultureInfo.InvariantCulture) + ";");
                sb.Append("PasswordMinLength=" + securityOptions.PasswordMinLength.ToString(CultureInfo.InvariantCulture) + ";");
            }
            // SessionDuration is always appended last and has no trailing semicolon, so the text
            // never ends with one.
            sb.Append("SessionDuration=" + securityOptions.SessionDuration.ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }
    }
}
