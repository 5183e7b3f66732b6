/*
 * Tells the user when Enhanced Security is not licensed and offers the licence update page.
 * Nothing happens if the application context already reports a licence. Otherwise an OK/Cancel
 * prompt is shown, and only OK opens the update page through the licence validator.
 */
using System.Windows;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Security;

namespace App
{
	internal sealed class SecurityLicenseValidation : ISecurityLicenseValidation
	{
		//~ Private Fields ............................................................................................................

		private readonly IApplicationContext    securityApplicationContext;
		private readonly IMessageBoxManager     messageBoxManager;
		private readonly ILicenseValidator      licenseValidator;

		//~ Constructors ..............................................................................................................

		public SecurityLicenseValidation( IApplicationContext securityApplicationContext,
		                                  IMessageBoxManager  messageBoxManager,
		                                  ILicenseValidator   licenseValidator )
		{
			this.securityApplicationContext = securityApplicationContext;
			this.messageBoxManager         = messageBoxManager;
			this.licenseValidator          = licenseValidator;
		}

		//~ Private Properties ........................................................................................................

		private IApplicationContext SecurityApplicationContext
		{
			get { return securityApplicationContext; }
		}

		private IMessageBoxManager MessageBoxManager
		{
			get { return messageBoxManager; }
		}

		private ILicenseValidator LicenseValidator
		{
			get { return licenseValidator; }
		}

		//~ Public Methods ............................................................................................................

		public void NotifyEnhancedSecurityNotLicensed()
		{
			if (SecurityApplicationContext.IsLicensed) return;

			// The prompt is shown with no owner window passed. Any result other than OK leaves the
			// licence untouched.
			var result = MessageBoxManager.Show("Upgrade your license to enable Enhanced Security features.", "Enhanced Security", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
			if (result == MessageBoxResult.OK)
			{
				LicenseValidator.DisplayUpdateLicensePage();
			}
		}
	}
}
