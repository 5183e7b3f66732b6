/*
 * Starts the launcher. The constructor builds the dependency container, registers the application
 * configuration, resolves the security, licensing and logging services, and writes the
 * configuration to the log once logging is set up. On startup the license is checked, security is
 * configured, and the first command-line argument becomes the assay package path if it names an
 * existing file. When the security manager is enabled, a login is required before the main window
 * is shown with a view model built from the container and the launch parameters. Unhandled
 * dispatcher exceptions show a message and shut the application down, and exit disposes the
 * container.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Security;

namespace NormeRex.Desktop.Analysis.Launcher
{
    public partial class App
    {
        const string ApplicationCaption = "NormeRex Analysis Launcher";
        private readonly IDependencyContainer m_container;
        private readonly ISecurityConfigurator m_securityConfigurator;
        private readonly ILicenseValidator m_licenseValidator;
        private readonly ILogInitializer m_logInitializer;
        private readonly ILog m_log;

        public App()
        {
            // The container is created before anything else because every other field is resolved
            // from it, and the configuration is registered before any of those resolves.
            m_container = new NormeRexDesktopContainer();
            Container.RegisterInstance(new ApplicationConfiguration(ApplicationCaption, false));
            m_securityConfigurator = Container.Resolve<ISecurityConfigurator>();
            m_licenseValidator = Container.Resolve<ILicenseValidator>();
            m_logInitializer = Container.Resolve<ILogInitializer>();
            m_log = Container.Resolve<ILog>();
            // Logging is initialized with the caption before the first Debug call is made.
            LogInitializer.Init(ApplicationCaption);
            Log.Debug(ConfigurationLogBuilder.Build());
        }

        #pragma warning disable S1144
        private IDependencyContainer Container => m_container;
        private ISecurityConfigurator SecurityConfigurator => m_securityConfigurator;
        private ILicenseValidator LicenseValidator => m_licenseValidator;
        private ILogInitializer LogInitializer => m_logInitializer;
        private ILog Log => m_log;

        private async void App_Startup(object sender, StartupEventArgs e)
        {
            if (!LicenseValidator.ValidateWithMessages())
                return;

            if (!SecurityConfigurator.Init(null))
            {
                Shutdown();
                return;
            }

            // The path is null when there is no argument or the file does not exist.
            var launchParameters = new NormeRex.PlugIns.AnalysisLaunchParameters { AssayPackageFilePath = GetFromFilePath(e) };
            
            var securityManager = Container.Resolve<ISecurityManagerClient>();
            // LogIn is awaited only when security is enabled, and a refused login shuts the
            // application down without showing the window.
            if (securityManager.IsEnabled && !await securityManager.LogIn(null))
            {
                Shutdown();
                return;
            }

            var mainWindow = Container.Resolve<MainWindow>();
            mainWindow.DataContext = new ViewModels.MainViewModel(Container, launchParameters);
            mainWindow.Show();
        }

        /// <summary>
        /// Only the first argument is considered. For "a.pkg b.pkg", a.pkg is used if it exists. If
        /// a.pkg is missing the result is null, even when b.pkg exists.
        /// </summary>
        private string GetFromFilePath(StartupEventArgs e)
        {
            if (e.Args.Length == 0 || !File.Exists(e.Args[0]))
                return null;

            return e.Args[0];
        }

        // https://coderwall.com/p/gapfaw/catch-unhandled-exception-in-a-wpf-app
        // https://devblogs.microsoft.com/devopsservice/?p=6489
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var exception = GetInnerException(e.Exception);

            var result = System.Windows.MessageBox.Show("An internal error occurred while processing the operation. Please contact support for more information:\n" + exception.Message, ApplicationCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
            // Marking the exception handled stops the dispatcher's default crash, so Shutdown can
            // end the application after the message is dismissed.
            e.Handled = true;

            Shutdown();
        }

        /// <summary>
        /// Peels off TargetInvocationException and MissingDependencyException wrappers and stops at
        /// the first other type or at the innermost exception. For example, a
        /// TargetInvocationException wrapping a MissingDependencyException that wraps an
        /// IOException returns the IOException.
        /// </summary>
        private Exception GetInnerException(Exception exception)
        {
            while (exception.InnerException != null)
            {
                if (exception is TargetInvocationException)
                {
                    exception = exception.InnerException;
                }
                #pragma warning disable S1122, S2219
                else if (exception is MissingDependencyException)
                {
                    exception = exception.InnerException;
                }
                else 
                    #pragma warning restore S1122, S2219
                    break;
            }

            return exception;
        }

        // https://stackoverflow.com/questions/67822553/is-the-implementation-of-idisposable-in-app-xaml-cs-correct-to-clean-after-appli
        private void App_OnExit(object sender, ExitEventArgs e)
        {
            ((IDisposable)Container)?.Dispose();
        }
    }
}
