/*
 * Read-only set of policy values: failed log-in attempt count, session duration, password history,
 * aging and minimum length, encryption flag and key, process synchronisation, controller assembly
 * name and user refresh flags. ISecurityOptionsManagement returns it from GetOptions and persists
 * it through SaveOptions.
 */
namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides application security options. Used to create configuration file.
    /// </summary>
    public interface ISecurityOptions
    {
        int FailedLoginAttemptsCount { get; }

        int SessionDuration { get; }

        int PasswordHistoryCount { get; }

        int PasswordAging { get; }

        int PasswordMinLength { get; }

        bool EncryptPassword { get; }

        string EncryptionKey { get; }

        bool SynchronizeMultipleProcesses { get; }

        string AuthenticationControllerAssemblyName { get; }
        
        bool RefreshUsersOnAppLaunch { get; }

        bool RefreshUsersOnSMLaunch { get; }
    }
}
