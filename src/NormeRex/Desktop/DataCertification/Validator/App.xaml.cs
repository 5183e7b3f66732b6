/*
 * Application entry point. The constructor builds the dependency container, and on startup the
 * license is checked. Startup then either opens the main window or shows a license message and
 * shuts down. The validation service, factory and log are registered as singletons only after the
 * DesktopRsa feature check passes, so everything resolved afterwards shares one log. On exit the
 * container is disposed if it supports disposal.
 */
using System.Windows;
using CertificateValidation;
using NormeRex.DataCertification;
using NormeRex.Desktop.DataCertification.Validator.ViewModels;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Licensing;

namespace NormeRex.Desktop.DataCertification.Validator
{
    public partial class App : Application
    {
        private readonly IDependencyContainer _container;

        public App()
        {
            _container = new NormeRexDesktopContainer().RegisterCertificationTypes();
        }

        private IDependencyContainer Container => _container;

        /// <summary>
        /// Resolved from the container on each access rather than stored.
        /// </summary>
        private ILicenseValidator _licenseValidator => Container.Resolve<ILicenseValidator>();

        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            if (!_licenseValidator.ValidateWithMessages())
            {
                Shutdown();
                return;
            }

            // The license validator is also queried for features through ILicenseFeatures.
            if (((ILicenseFeatures)_licenseValidator).HasFeature(Features.DesktopRsa))
            {
                // These registrations must come before the view model is resolved, because its
                // constructor resolves the validation service and the log.
                Container.RegisterSingleton<CertificateFileValidationService>();
                Container.RegisterSingleton<CertificateValidatorFactory>();
                Container.RegisterSingleton<ValidationLog>();
                MainWindow = new MainWindow {DataContext = Container.Resolve<MainWindowViewModel>()};
                MainWindow.Show();
            }
            else
            {
                Container.Resolve<LicenseMessageWindow>().ShowDialog();
                Shutdown();
            }
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            (Container as System.IDisposable)?.Dispose();
        }
    }
}
