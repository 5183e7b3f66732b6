/*
 * Holds a mutable set of security options, either default-initialised or copied field by field
 * from another ISecurityOptions.
 */
namespace NormeRex.Security.SecurityManagement
{
    using NormeRex.Security.Data.Interfaces;

    public class SecurityOptions : ISecurityOptions
    {
        /// <summary>
        /// Leaves every numeric option at 0, every flag false and both strings null.
        /// </summary>
        public SecurityOptions()
        {
        }

        /// <summary>
        /// Copies all eleven properties; a null original throws NullReferenceException on the first
        /// read. The strings are shared references, which is harmless because strings are
        /// immutable.
        /// </summary>
        public SecurityOptions(ISecurityOptions original)
        {
            FailedLoginAttemptsCount = original.FailedLoginAttemptsCount;
            PasswordAging = original.PasswordAging;
            PasswordHistoryCount = original.PasswordHistoryCount;
            PasswordMinLength = original.PasswordMinLength;
            EncryptPassword = original.EncryptPassword;
            EncryptionKey = original.EncryptionKey;
            SessionDuration = original.SessionDuration;
            SynchronizeMultipleProcesses = original.SynchronizeMultipleProcesses;
            AuthenticationControllerAssemblyName = original.AuthenticationControllerAssemblyName;
            RefreshUsersOnAppLaunch = original.RefreshUsersOnAppLaunch;
            RefreshUsersOnSMLaunch = original.RefreshUsersOnSMLaunch;
        }

        public int FailedLoginAttemptsCount { get; set; }

        public int PasswordAging { get; set; }

        public int PasswordHistoryCount { get; set; }

        public int PasswordMinLength { get; set; }

        public bool EncryptPassword { get; set; }

        public string EncryptionKey { get; set; }

        public int SessionDuration { get; set; }

        public bool SynchronizeMultipleProcesses { get; set; }

        public string AuthenticationControllerAssemblyName { get; set; }

        public bool RefreshUsersOnAppLaunch { get; set; }
        public bool RefreshUsersOnSMLaunch { get; set; }
    }
}
