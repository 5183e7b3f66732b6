using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using NormeRex.Common;
using NormeRex.Desktop.Licensing;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI;

namespace NormeRex.Desktop.Shared
{
    public static class MADLicense
	{
		/// <summary>
		/// Read only when Instance is first used, so a builder has to be injected before that.
		/// </summary>
		private static Func<IClientLicensingManagement> _builder;

		public const string ExtendLicenseUriBase = "www.vendor.example/extend-support";
		public const string ContactSupportEmail = "support@vendor.example";

		/// <summary>
		/// Lazy builds the licensing manager once, on first access, and never again. Injecting a
		/// builder after that point has no effect.
		/// </summary>
		private static readonly Lazy<IClientLicensingManagement> _lazy = new Lazy<IClientLicensingManagement>(() =>
		{
			return _builder == null
					? ClientLicensingManagement.GetLicensingForApplication(new ClientLicensingConfiguration(
																"00000000-0000-0000-0000-000000000000",
																"NormeRex Desktop",
																NormeRex.Common.Constants.AvailableFeatures.Values.ToArray())
															{
																LicensingServiceHost = "",
																ReleaseDate = LicensingSupport.ReleaseInfo.ReleaseDate,
																IsSubscriptionActivationAllowed = false,
															})
					: _builder();
		});

		/// <summary>
		/// This method was added for unit testing purposes. Application code should not use this method.
		/// </summary>
		public static void InjectAlternativeBuilder(Func<IClientLicensingManagement> builder)
		{
			_builder = builder;
		}

		public static IClientLicensingManagement Instance
		{
			get
			{
				return _lazy.Value;
			}
		}

		/// <summary>
		/// Displays the contact support dialog for an expired support subscription
		/// </summary>
		/// <param name="ownerWindow">The owner window of the dialog</param>
		public static void DisplaySupportExpiredDialog(Window ownerWindow)
		{
			var result = new LicensingSupport.LicenseSupportExpiredDialog
			{
				Owner = ownerWindow,
				ExtendLicenseHandler = GetExtendLicenseHandler(Instance.GetCurrentLicenseDetails()),
				ContactSupportHandler = GetContactSupportHandler(),
				expiryTextRun = { Text = ExtendLicenseUriBase },
				contactTextRun = { Text = ContactSupportEmail }
			}.ShowDialog();
		}

		/// <summary>
		/// Initialize DispatcherHelper. Validate license and initialize licensing interface. 
		/// </summary>
		/// <param name="ownerWindow">This is the owner window that will be used appropriately to the "Extend license" dialog. </param>
		/// <returns>If license is valid returns true; otherwise displays the support expired dialog or an error message and returns false</returns>
		/// <remarks>
		/// This method needs to be called once. Ideally from an application
		/// entry point. So that on a UI thread, a DispatcherHelper will be properly initialized by calling DispatcherHelper.Initialize().
		/// If there is no application entry point or in your unit test method, simply call DispatcherHelper.Initialize().
		/// </remarks>
		public static bool ValidateLicense(Window ownerWindow)
		{
			// Must run on the UI thread before RunAsync below, which posts the work to the
			// dispatcher captured here.
			DispatcherHelper.Initialize();

			ErrorType errorType;
			string licenseError;

			if (!Instance.ValidateLicense(ownerWindow, false, out errorType, out licenseError))
			{
				// Only an expired licence offers support renewal; every other error is shown as a
				// plain message.
				if (errorType == ErrorType.Expired)
				{
					DisplaySupportExpiredDialog(ownerWindow);
				}
				else
				{
					System.Windows.MessageBox.Show(licenseError, "Invalid License", MessageBoxButton.OK, MessageBoxImage.Error);
				}

				// The interface is not initialised when validation fails.
				return false;
			}

			// InitializeInterface runs on the UI dispatcher. Wait blocks until it finishes, so the
			// null check below sees its result.
			DispatcherHelper.RunAsync(() =>
			{
				Instance.InitializeInterface();
			}).Wait();


			// If for some reason the license is revoked after validate license has passed but before initialize interface completes - then signal this as an error.
			if (Instance.GetCurrentLicenseDetails() == null)
			{
				return false;
			}

			return true;
		}

		public static Action<string> GetExtendLicenseHandler(LicenseDetails licenseDetails)
		{
			// The licenceDetails captured here are read only when the handler runs, so the link
			// carries the features and serial of that object at that time.
			return uri => Process.Start(string.Format(ExtendLicenseUriBase + ".aspx?features={0}&sc={1}", licenseDetails.Features, licenseDetails.Serial));
		}

		public static Action<string> GetContactSupportHandler()
		{
			// Opens a new message in the default mail client, addressed to the support address.
			return uri => Process.Start(string.Format("mailto:{0}", ContactSupportEmail));
		}

	}
}
