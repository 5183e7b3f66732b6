/*
 * Holds one application's security settings, fixed at construction; only IsSecurityInitialized can
 * change later. The three logging flags are not passed in but derived from the controller flag.
 */
namespace A
{
	internal class ApplicationContext : NormeRex.PlugIns.Security.IApplicationContext
	{
		readonly string name_;
		readonly bool isAutologinAllowed_;
		readonly bool isController_;
		readonly bool isManagement_;
		readonly bool isLicensed_;
		readonly bool logLaunchedOnLogIn_;
		readonly bool logExitedOnLogOut_;
		readonly bool logExitedOnFinalize_;
		/// <summary>
		/// Starts false; this class never sets it itself, so only callers change it through the
		/// setter.
		/// </summary>
		bool isSecurityInitialized_;

		public ApplicationContext(string name, bool isAutologinAllowed, bool isController, bool isLicensed, bool isManagement)
		{
			name_ = name;
			isAutologinAllowed_ = isAutologinAllowed;
			isController_ = isController;
			// A controller context logs none of launch at log-in, exit at log-out or exit at
			// finalize; every other context logs all three.
			logLaunchedOnLogIn_ = !isController;
			logExitedOnLogOut_ = !isController;
			logExitedOnFinalize_ = !isController;
			isLicensed_ = isLicensed;
			isManagement_ = isManagement;
		}

		public string Name => name_;
		public bool IsAutologinAllowed => isAutologinAllowed_;
		public bool IsController => isController_;
		public bool IsManagement => isManagement_;
		public bool IsLicensed => isLicensed_;
		public bool LogLaunchedOnLogIn => logLaunchedOnLogIn_;
		public bool LogExitedOnLogOut => logExitedOnLogOut_;
		public bool LogExitedOnFinalize => logExitedOnFinalize_;

		public bool IsSecurityInitialized
		{
			get => isSecurityInitialized_;
			set => isSecurityInitialized_ = value;
		}
	}
}
