/*
 * Read-only security settings covering failed login attempts, session duration, password history,
 * aging and minimum length, password encryption with its key, and multi-process synchronisation
 * through a named controller assembly.
 */
namespace NormeRex.PlugIns.Interfaces.Security
{
	public interface ISecurityOptions
    {
		int FailedLoginAttemptsCount { get; }

		int SessionDuration { get; }

        int PasswordHistoryCount { get; }

		int PasswordAging { get; }

		int PasswordMinLength { get; }

		bool EncryptPassword { get;}                 

		string EncryptionKey { get; }

        bool SynchronizeMultipleProcesses { get; }

        string AuthenticationControllerAssemblyName { get; }


    }
}
