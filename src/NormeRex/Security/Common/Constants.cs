/*
 * Holds shared constant values: the audit-trail data separator, a password history limit of 32,
 * authorisation group ids and the string keys named with a Key suffix for settings.
 */
namespace NormeRex.Security.Common
{
    public static class Constants
    {
        #region Constants

        // Tables constants
        public const string AuditTrailDataSeparator = ";";

        // Password constants
        public const int MaxPasswordHistoryLength = 32;

        /// <summary>
        /// A group id value need not match its constant name: RunReviewAuthorisationGroupId holds
        /// "RunAndReview".
        /// </summary>
        public const string AdminDefaultAuthorisationGroupId = "Unrestricted";
        public const string NoneAuthorisationGroupId = "None";
        public const string RunReviewAuthorisationGroupId = "RunAndReview";
        public const string ReviewAuthorisationGroupId = "Review";

        /// <summary>
        /// Each key's value is the constant name without the Key suffix, except
        /// AuthenticationControllerKey, whose value is "AuthenticationControllerAssemblyName";
        /// renaming a value changes the setting name looked up.
        /// </summary>
        public const string UseAutologinAccountKey = "UseAutologinAccount";
        public const string AutologinUserNameKey = "AutologinUserName";
        public const string AuthenticationAssemblyKey = "AuthenticationAssembly";
        public const string AuthenticationClassKey = "AuthenticationClass";
        public const string DelegatedAuthenticationAssemblyKey = "DelegatedAuthenticationAssembly";
        public const string DelegatedAuthenticationClassKey = "DelegatedAuthenticationClass";
        public const string AuthenticationControllerKey = "AuthenticationControllerAssemblyName";
        public const string SynchronizeMultipleProcessesKey = "SynchronizeMultipleProcesses";
        public const string AuthorisationAssemblyKey = "AuthorisationAssembly";
        public const string AuthorisationClassKey = "AuthorisationClass";
        public const string LogInLogAssemblyKey = "LogInLogAssembly";
        public const string LogInLogClassKey = "LogInLogClass";
        public const string LogInLogXmlFilePathKey = "LogInLogXmlFilePath";
        public const string LoginLogFileInitFrequencyKey = "LoginLogFileInitFrequency";
        public const string AuditTrailAssemblyKey = "AuditTrailAssembly";
        public const string AuditTrailClassKey = "AuditTrailClass";
        public const string AuditTrailXmlFilePathKey = "AuditTrailXmlFilePath";
        public const string AuditTrailFileInitFrequencyKey = "AuditTrailFileInitFrequency";
        public const string SessionDurationKey = "SessionDuration";
        public const string RefreshUsersOnAppLaunchKey = "RefreshUsersOnAppLaunch";
        public const string RefreshUsersOnSMLaunchKey = "RefreshUsersOnSMLaunch";

        #endregion Constants
    }
}
