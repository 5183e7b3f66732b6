/*
 * Runs the WPF application's startup and shutdown. On startup it builds a splash screen from an
 * embedded PNG, shows it, and hands it to the bootstrapper's StartAsync; if that returns false, it
 * requests shutdown with Choice.Second. Services come from a container owned by this App, into
 * which the App registers itself. Launch failures and unhandled dispatcher exceptions go through
 * the error handler, whose Choice is passed to RequestShutdown, while Exit and LogOut request
 * shutdown with fixed choices.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using App.PackageSignatures;
using NormeRex.Assets;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Explorer
{
    public partial class App
    {
        #region Private Fields
        /// <summary>
        /// Field initializers run before the constructor body, so the container already exists when
        /// the constructor registers and resolves against it.
        /// </summary>
        private readonly IDependencyContainer _container = new NormeRexExplorerContainer();
        private readonly AppBootstrapper _launcher;
        private readonly ApplicationErrorHandler _errorHandler;

        private INotificationScreen _splashScreen;
        private readonly ILog _log;
        #endregion
        #region Construction
        public App()
        {
            // Registration comes before the Resolve calls, so any of these services that depends
            // on the App receives this same instance.
            Container.RegisterInstance(this);
            _log = Container.Resolve<ILog>();
            _launcher = Container.Resolve<AppBootstrapper>();
            _errorHandler = Container.Resolve<ApplicationErrorHandler>();
        }
        #endregion
        #region Private Properties
        private IDependencyContainer Container => _container;
        private AppBootstrapper Launcher => _launcher;
        private ApplicationErrorHandler ErrorHandler => _errorHandler;

        private INotificationScreen SplashScreen
        {
            get => _splashScreen;
            set => _splashScreen = value;
        }

        private ILog Log => _log;
        #endregion
        #region Private Methods
        private INotificationScreen CreateSplashScreen()
        {
            var factory = Container.Resolve<INotificationScreenFactory>();

            // When used as a library this assembly will not be located in the same folder as the executable,
            // so instead of resolving the resource by a Uri, let's extract the embedded resource files
            // using the assembly where the resource is embedded.
            var resourceFiles = new ResourceLoader(Assembly.GetExecutingAssembly(), "Assets", "Fonts", "Cursors");
            var imageStream = resourceFiles.GetImageStream("SplashScreen", ".png");

            return factory.Create(imageStream);
        }

        private async void App_OnStartup(object sender, StartupEventArgs e)
        {
            try
            {
                // The handler is async void, so the try/catch keeps launch exceptions on the
                // error-handler path instead of leaving them to the dispatcher.
                await Launch();
            }
            catch (Exception ex)
            {
                var choice = ErrorHandler.Handle(ex);
                // During startup a Third choice is turned into First, whereas the dispatcher
                // handler passes every choice through unchanged.
                if (choice == Choice.Third)
                {
                    choice = Choice.First;
                }

                await Launcher.RequestShutdown(choice);
            }
            finally
            {
                // The splash screen is closed whether the launch succeeded or threw.
                SplashScreen.Close();
            }
        }

        private async Task Launch()
        {
            await ShowSplashScreen();

            if (!await Launcher.StartAsync(SplashScreen))
            {
                await Launcher.RequestShutdown(Choice.Second);
            }
        }

        private async Task ShowSplashScreen()
        {
            SplashScreen = CreateSplashScreen();

            await SplashScreen.Show();
            SplashScreen.UpdateMessage("");
        }

        private async void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled is set before the first await, because WPF reads it as soon as this async
            // void handler returns at that await.
            e.Handled = true;
            var choice = ErrorHandler.Handle(e.Exception);

            await Launcher.RequestShutdown(choice);
        }

        private async void App_Exit(object sender, ExitEventArgs e)
        {
            Log.Debug("MADE.App_Exit");
            await Launcher.RequestShutdown(Choice.Second);
        }
        #endregion
        #region Public Methods
        public async void LogOut()
        {
            await Launcher.RequestShutdown(Choice.First);
        }
        #endregion
    }
}
