/*
 * Turns an ApplicationConfiguration into an IApplicationContext: name and flags are copied,
 * anonymous mode becomes autologin, and licensing comes from the feature delegate.
 */
using System;
using A;

namespace NormeRex.PlugIns.Security
{
	public delegate bool IsFeatureEnabledDelegate();

	public class ApplicationContextFactory
	{
		readonly ApplicationConfiguration configuration_;
		readonly IsFeatureEnabledDelegate isFeatureEnabledDelegate_;

		public ApplicationContextFactory(ApplicationConfiguration configuration, IsFeatureEnabledDelegate isFeatureEnabledDelegate)
		{
			// Both arguments are checked here so Create never sees null.
			configuration_ = configuration ?? throw new ArgumentNullException(nameof(configuration));
			isFeatureEnabledDelegate_ = isFeatureEnabledDelegate ?? throw new ArgumentNullException(nameof(isFeatureEnabledDelegate));
		}

		public IApplicationContext Create()
		{
			// The delegate runs on each Create call, so IsLicensed reflects the feature state at
			// that moment.
			var context = new ApplicationContext(
				name: configuration_.Name,
				isAutologinAllowed: configuration_.IsAnonymousAllowed,
				isController: configuration_.IsController,
				isManagement: configuration_.IsManagement,
				isLicensed: isFeatureEnabledDelegate_());
			return context;
		}
	}
}
