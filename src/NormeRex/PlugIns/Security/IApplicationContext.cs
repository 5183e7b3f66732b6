/*
 * Read-only view of an application's security context, with one settable flag marking security
 * initialization.
 */
namespace NormeRex.PlugIns.Security
{
	public interface IApplicationContext
	{
		string Name { get; }
		bool IsAutologinAllowed { get; }
		bool IsController { get; }
		bool IsManagement { get; }
		bool IsLicensed { get; }
		bool LogLaunchedOnLogIn { get; }
		bool LogExitedOnLogOut { get; }
		bool LogExitedOnFinalize { get; }

		bool IsSecurityInitialized { get; set; }
	}
}
