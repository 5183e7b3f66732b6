/*
 * Runs the startup sequence of the protocol editor and then opens its main window. Run chains
 * checks that stop at the first failure: resolving the assay data, registering an application
 * configuration, the license, the security configuration and login, and the launch permission.
 * After that, the main window opens either directly, when the first command-line argument
 * initializes the data hub, or only after the protocol selection dialog returns true. The splash
 * controller is kept in a field so each step can close it before showing its own dialogs. Services
 * are resolved from the container each time a property is read.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using NormeRex.Desktop.QuickProtocolEditor.Helpers;
using NormeRex.Desktop.QuickProtocolEditor.ViewModels;
using NormeRex.Desktop.QuickProtocolEditor.Views;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Security;
using Syncfusion.Licensing;
using SplashScreen = NormeRex.Desktop.Controls.SplashScreen;

namespace NormeRex.Desktop.QuickProtocolEditor.Core
{
	public class Workflow
	{
		/// <summary>
		/// Null until Run assigns it, and several steps call Close on it without a null check, so
		/// those steps rely on Run having stored it first.
		/// </summary>
		private IPopupController<SplashScreen> _splashController;

		private readonly IDependencyContainer _container;

		public Workflow(IDependencyContainer container)
		{
			_container = container ?? throw new ArgumentNullException(nameof(container));
		}

		private IDependencyContainer Container => _container;

		/// <summary>
		/// Each of these properties calls Resolve on every access, so whether repeated reads return
		/// the same instance depends on how the container registered the type.
		/// </summary>
		private ISecurityManagerClient SecurityManagerClient => Container.Resolve<ISecurityManagerClient>();

		private ISecurityConfigurator SecurityConfigurator => Container.Resolve<ISecurityConfigurator>();

		private IMessageBoxManager MessageBoxManager => Container.Resolve<IMessageBoxManager>();

		private ILicenseValidator LicenseValidator => Container.Resolve<ILicenseValidator>();

		private ILog Logger => Container.Resolve<ILog>();

		public async Task Run(string[] commandLineArgs, IPopupController<SplashScreen> splashScreen)
		{
			_splashController = splashScreen;
			Logger.Debug(ConfigurationLogBuilder.Build());

			try
			{
				// The || chain short-circuits, so each check runs only after the previous one
				// returned true, and the configuration registration happens before the security
				// configurator is resolved and initialized.
				if (!InitializeAdminData()
					|| !InitializeSecurityConfiguration()
					|| !LicenseValidator.ValidateWithMessages(_splashController.Popup)
					|| !await ValidateSecurityConfiguration()
					|| !ValidateLaunchAuthorizations())
				{
					return;
				}

				var success = false;
				// Only the first argument is read; with no arguments success stays false and the
				// selection dialog decides whether the main window opens.
				if (commandLineArgs.Length != 0)
				{
					if (!QuiPeDataHubHelper.TryInitializeDataHub(Container, commandLineArgs[0], out string message))
					{
						_splashController?.Close();
						Application.Current.MainWindow = null;
						MessageBoxManager.Show(message, "Quick Protocol Editor", MessageBoxButton.OK, MessageBoxImage.Warning);
					}
					else
					{
						success = true;
					}
				}

				_splashController?.Close();
				// For example, if a path argument fails to initialize the data hub, the warning is
				// shown and the selection dialog still opens, so the user can pick a protocol by
				// hand.
				if (success || ShowProtocolSelectionWindow())
				{
					ShowMainWindow();
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				ShowErrorMessageAndLogException(ex.Message, ex);
			}
			catch (Exception ex)
			{
				var message = "Critical error occurred in the application. Please see details in a log file.";
				ShowErrorMessageAndLogException(message, ex);
			}
		}

		private void ShowErrorMessageAndLogException(string message, Exception ex)
		{
			_splashController.Close();
			Logger.Error(message, ex);
			MessageBoxManager.Show(message, "Quick Protocol Editor", MessageBoxButton.OK, MessageBoxImage.Warning);
		}

		private bool InitializeAdminData()
		{
			Logger.Debug($"{DateTime.Now.TimeOfDay}: AdminData initialization started.");
			try
			{
				// The test here is whether the resolution succeeds, so any exception thrown while
				// building IAssayData makes this step return false after the compatibility
				// warning.
				var adminData = Container.Resolve<IAssayData>();
				Logger.Debug($"{DateTime.Now.TimeOfDay}: AdminData was successfully initialized.");
				return true;
			}
			catch (Exception ex)
			{
				Logger.Error("Fatal error while initializing AdminData.", ex);
				_splashController.Close();

				MessageBoxManager.Show("The compatible NormeRex Desktop version must be installed for the NormeRex Quick Protocol Editor to function correctly.",
					"Quick Protocol Editor", MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}
		}

		private bool InitializeSecurityConfiguration()
		{
			Container.RegisterInstance(new ApplicationConfiguration("Quick Protocol Editor", false));
			return true;
		}

		private async Task<bool> ValidateSecurityConfiguration()
		{
			Logger.Debug($"{DateTime.Now.TimeOfDay}: Validating Enhanced Security configuration.");

			// A failed Init is only logged and no message box is shown here.
			if (!SecurityConfigurator.Init(null))
			{
				Logger.Error("Security configuration is not valid.");
				return false;
			}

			// Login is attempted only when the security manager reports itself enabled, and the
			// splash is closed before LogIn is awaited.
			if (SecurityManagerClient.IsEnabled)
			{
				var userAlreadyLoggedIn = SecurityManagerClient.IsLoggedIn;
				
				_splashController.Close();

				if (!(await SecurityManagerClient.LogIn()))
				{
					Logger.Error("Authentication failed.");
					return false;
				}
			}

			Logger.Debug($"{DateTime.Now.TimeOfDay}: Enhanced Security configuration validated.");
			return true;
		}
		
		private bool ValidateLaunchAuthorizations()
		{
			Logger.Debug($"{DateTime.Now.TimeOfDay}: Validating Launch Authorizations.");
			// Audit logging is off and notifications are on for this check; on refusal the message
			// names the operation's Def and Op values.
			if (SecurityManagerClient.CanPerformOperation(Operations.EditWithQuickProtocolEditor, addToAuditTrail: false, showNotifications: true)) return true;
			var message = "You do not have permission to perform this operation" + Environment.NewLine + "(" + Operations.EditWithQuickProtocolEditor.Def + " " + Operations.EditWithQuickProtocolEditor.Op + ").";
			_splashController.Close();
			Logger.Error(message);
			MessageBoxManager.Show(message, "Forbidden Operation", MessageBoxButton.OK, MessageBoxImage.Stop);
			return false;
		}

		private bool ShowProtocolSelectionWindow()
		{
			Window protocolSelectionView = Container.Resolve<ProtocolSelectionWindow>();
			protocolSelectionView.DataContext = Container.Resolve<ProtocolSelectionViewModel>();
			// ShowDialog returns a nullable bool, so both null and false count as the dialog being
			// dismissed.
			return protocolSelectionView.ShowDialog() == true;
		}

		private void ShowMainWindow()
		{
			// The component license is registered before the main window is resolved.
			SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

			Window mainWindow = Container.Resolve<MainWindow>();
			mainWindow.DataContext = Container.Resolve<MainViewModel>();
			Logger.Debug($"{DateTime.Now.TimeOfDay}: About to show the main window.");
			// ShowDialog blocks until the main window closes, so Run completes only after the
			// editor session ends.
			mainWindow.ShowDialog();
		}
	}
}
