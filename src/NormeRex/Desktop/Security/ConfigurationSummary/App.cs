/*
 * Runs a WPF application that checks licensing and then shows one configuration summary window as
 * a modal dialog. The constructor builds the dependency container, resolves the license, logging
 * and security services from it and starts logging, so the event handlers can rely on them. On
 * startup, a failed license check shuts the application down at once. Otherwise the window opens
 * only when the application context reports a license. Exit disposes the container, and any
 * unhandled dispatcher exception is logged, reported and ends the application.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using BuildMetadata;
using GalaSoft.MvvmLight.Ioc;
using NormeRex.Desktop.Security.ConfigurationSummary.ViewModels;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Security;

namespace NormeRex.Desktop.Security.ConfigurationSummary
{
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private const string ApplicationName = "Security Configuration Summary";

        private readonly IDependencyContainer _container;
        private readonly ILicenseValidator _licenseValidator;

        private readonly ISecurityLicenseValidation _securityLicenseValidation;
        private readonly ILogInitializer _logInitializer;
        private readonly ILog _log;

        public App()
        {
            // The container must exist first, since every service field below is resolved from it.
            _container = new NormeRexDesktopContainer().RegisterSecurityTypes();

            Container.RegisterInstance(new ApplicationConfiguration(ApplicationName, false));

            _securityLicenseValidation = Container.Resolve<ISecurityLicenseValidation>();
            _licenseValidator = Container.Resolve<ILicenseValidator>();

            _logInitializer = Container.Resolve<ILogInitializer>();
            _log = Container.Resolve<ILog>();

            // Logging is initialized before the first Log call below, using the same name given to
            // ApplicationConfiguration.
            LogInitializer.Init(ApplicationName);

            Log.Debug(ConfigurationLogBuilder.Build(), ExceptionHolder.LastException);
        }

        private IDependencyContainer Container => _container;
        private ILicenseValidator LicenseValidator => _licenseValidator;
        private ISecurityLicenseValidation SecurityLicenseValidation => _securityLicenseValidation;
        private ILogInitializer LogInitializer => _logInitializer;
        private ILog Log => _log;

        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            Log.Debug("Validating license.", ExceptionHolder.LastException);
            // A failed validation ends startup here, before the application context or the view
            // model is resolved.
            if (!LicenseValidator.ValidateWithMessages(WindowHolder.MainWindow))
            {
                Log.Debug("Invalid License. Shutting down the Configuration Summary application",
                    ExceptionHolder.LastException);
                Shutdown();
                return;
            }

            var appContext = Container.Resolve<IApplicationContext>();
            // Even after a valid license check this flag can be false; then only the notice is
            // raised and no window opens.
            if (!appContext.IsLicensed)
            {
                SecurityLicenseValidation.NotifyEnhancedSecurityNotLicensed();
            }
            else
            {
                var window = new ConfigurationSummaryWindow
                {
                    DataContext = Container.Resolve<ConfigurationSummaryMainViewModel>()
                };

                // ShowDialog blocks until the window closes, so the Shutdown call below runs only
                // after the user is done with it.
                MainWindow = window;
                window.ShowDialog();
            }

            // Both branches reach this call, so the application ends once the dialog closes or the
            // notice returns.
            Shutdown();
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            // After logging, the container is disposed only if it implements IDisposable;
            // otherwise this step does nothing.
            Log.Debug("Shutting down NormeRex.Desktop.Security.ConfigurationSummary.",
                ExceptionHolder.LastException);
            (Container as IDisposable)?.Dispose();
        }

        private void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Fatal("Dispatcher unhandled exception occurred.", e.Exception);
            var result = System.Windows.MessageBox.Show(
                "Internal error occurred that prevents this application from functioning normally. Additional information is available in log files. The application will now close.",
                "Application Error", MessageBoxButton.OK, MessageBoxImage.Hand);

            e.Handled = true; // Allow cleanup code to run
            Shutdown();
        }
    }
}
