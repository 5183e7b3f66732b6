using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using NormeRex;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Explorer.Launch;
using NormeRex.Desktop.Explorer.ViewModels;
using NormeRex.Desktop.Explorer.Views;
using NormeRex.Desktop.Native;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using Patagames.Pdf.Net;
using Syncfusion.Licensing;

namespace App.PackageSignatures
{
    /// <summary>
    /// Manages the application start-up and shutdown processes.
    /// </summary>
    internal class AppBootstrapper
    {
        /// <summary>
        /// Performs a mutex check to prevent running a new instance if an other instance is already open.
        /// </summary>
        private Mutex mutex;

        /// <summary>
        /// The service locator.
        /// </summary>
        private readonly IDependencyContainer container;

        /// <summary>
        /// The application.
        /// </summary>
        private readonly Application application;

        /// <summary>
        /// The application security controller.
        /// </summary>
        private readonly ApplicationSecurity applicationSecurity;

        /// <summary>
        /// The message box manager.
        /// </summary>
        private readonly IMessageBoxManager messageBoxManager;

        /// <summary>
        /// The log.
        /// </summary>
        private readonly ILog log;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppBootstrapper" /> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="application">The application.</param>
        public AppBootstrapper(IDependencyContainer container, Application application)
        {
            // The container and the application must be non-null. Every later step resolves its
            // services from the container and sets up the application's main window.
            this.container = container ?? throw new ArgumentNullException("container");
            this.application = application ?? throw new ArgumentNullException("application");
            applicationSecurity = container.Resolve<ApplicationSecurity>();

            // Init MVVM-Light DispatcherHelper
            DispatcherHelper.Initialize();

            // Init Syncfusion Key
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

            // Init Patagames Key
            PdfCommon.Initialize("YOUR-PDF-LICENSE-KEY");

            // Init data sandbox.
            ISandbox sandbox = Container.Resolve<ISandbox>();

            // Init helpers.
            messageBoxManager = Container.Resolve<IMessageBoxManager>();

            // Log.
            log = Container.Resolve<ILog>();

            // Init logging
            InitLog();
        }

        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <value>The container.</value>
        private IDependencyContainer Container
        {
            get { return container; }
        }

        /// <summary>
        /// Gets the application.
        /// </summary>
        /// <value>The application.</value>
        private Application Application
        {
            get { return application; }
        }

        /// <summary>
        /// Gets the application security controller component.
        /// </summary>
        /// <value>The application security controller component.</value>
        private ApplicationSecurity ApplicationSecurity
        {
            get { return applicationSecurity; }
        }

        /// <summary>
        /// Gets the message box manager.
        /// </summary>
        /// <value>The message box manager.</value>
        private IMessageBoxManager MessageBoxManager
        {
            get { return messageBoxManager; }
        }

        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <value>The log.</value>
        private ILog Log
        {
            get { return log; }
        }

        /// <summary>
        /// Gets the window single instance engine.
        /// </summary>
        /// <value>The window single instance engine.</value>
        private WindowSingleInstanceEngine WindowSingleInstanceEngine
        {
            // This is resolved from the container on every access and is not cached. The same
            // applies to the data configurator and the licence operator below.
            get { return Container.Resolve<WindowSingleInstanceEngine>(); }
        }

        /// <summary>
        /// Gets the default data configurator.
        /// </summary>
        /// <value>The default data configurator.</value>
        private IAssayDataConfigurator AssayDataConfigurator
        {
            get { return Container.Resolve<IAssayDataConfigurator>(); }
        }

        /// <summary>
        /// Gets the license operator.
        /// </summary>
        /// <value>The license operator.</value>
        private ILicenseOperator LicenseOperator
        {
            get { return Container.Resolve<ILicenseOperator>(); }
        }

        /// <summary>
        /// Gets or sets the splash screen.
        /// </summary>
        /// <value>The splash screen.</value>
        private INotificationScreen SplashScreen { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the application is shutting down.
        /// </summary>
        /// <value><c>true</c> if the application is shutting down; otherwise, <c>false</c>.</value>
        private bool IsShuttingDown { get; set; }

        /// <summary>
        /// Initializes the logging framework.
        /// </summary>
        private void InitLog()
        {
            ILogInitializer logInitializer = Container.Resolve<ILogInitializer>();
            logInitializer.Init("MADE");

            // Logging is initialized before the configuration is written out, so this first entry
            // is captured by the configured log.
            Log.Debug(ConfigurationLogBuilder.Build());
        }

        /// <summary>
        /// Initializes the application.
        /// </summary>
        /// <param name="splashScreen">The splash screen.</param>
        /// <returns><c>true</c> if the application has been started; otherwise, <c>false</c>.</returns>
        public async Task<bool> StartAsync(INotificationScreen splashScreen)
        {
            // A start that comes in after shutdown has begun returns false without touching the
            // splash screen or the mutex.
            if (IsShuttingDown)
            {
                return false;
            }

            SplashScreen = splashScreen;

            // Ensure only one instance is running
            if (!await EnsureSingleInstance())
            {
                return false;
            }

            // Check the license and authenticate the user
            if (!await CheckLicense())
            {
                return false;
            }

            // Init data
            if (!PreInitializeData())
            {
                return false;
            }

            // Load content for the main step
            InitializeMainWindow();

            // No error
            return true;
        }

        /// <summary>
        /// Verifies that no other instance of the application is running.
        /// </summary>
        /// <returns><c>true</c> if this is the only instance; otherwise, <c>false</c>.</returns>
        private async Task<bool> EnsureSingleInstance()
        {
            // The engine hands out the mutex it holds for this instance. It must stay referenced
            // until InternalShutDown releases it.
            if (WindowSingleInstanceEngine.ValidateSingleInstance(out mutex))
            {
                return true;
            }

            // When another copy is already running, start-up stops and returns false after this
            // dialog has been shown.
            await ApplicationSecurity.RaiseAuthenticationDialog();

            return false;
        }

        /// <summary>
        /// Validates the license and authenticates the user.
        /// </summary>
        /// <returns><c>true</c> if the license is valid and the user is authenticated; otherwise, <c>false</c>.</returns>
        private async Task<bool> CheckLicense()
        {
            bool result = await ValidateLicense();

            if (result)
            {
                // The user is authenticated only after the licence check passes. The splash
                // window, if there is one, is passed on for the sign-in UI.
                result = await ApplicationSecurity.Authenticate(SplashScreen?.Window);
            }

            return result;
        }

        /// <summary>
        /// Pre-initializes the data fileter system.
        /// </summary>
        /// <returns><c>true</c> if the data has been successfully pre-initialized; otherwise, <c>false</c>.</returns>
        private bool PreInitializeData()
        {
            // Only a fatal result stops start-up. A non-fatal configuration problem still lets the
            // main window open.
            return !AssayDataConfigurator.Initialize(SplashScreen?.Window).IsFatal;
        }

        /// <summary>
        /// Initializes the main Window and other entities.
        /// </summary>
        private void InitializeMainWindow()
        {
            // Load file explorer control
            var fileExplorerControl = Container.Resolve<FileExplorerControl>();

            // Set main window
            var mainWindow = Container.Resolve<MainWindow>();
            // The main window is assigned before the splash screen closes, so there is always a
            // window the application can treat as its main one.
            Application.MainWindow = mainWindow;

            // Close the splash screen
            SplashScreen?.Close();

            // Show the main Window
            mainWindow.Topmost = true;
            mainWindow.Show();
            // Topmost is set before Show and cleared after the maximize call, so the freshly shown
            // window comes up in front of other applications without staying pinned on top
            // afterwards.
            NormeRex.Desktop.Native.Windows.ShowWindow(mainWindow.Handle, ShowWindowOption.SW_SHOWMAXIMIZED);
            mainWindow.Topmost = false;
            // The shutdown mode is switched only once the main window exists. While the splash
            // screen and licence or sign-in dialogs open and close during start-up, closing one of
            // them must not end the application.
            Application.ShutdownMode = ShutdownMode.OnMainWindowClose;

            mainWindow.ApplyCustomizations();
        }

        /// <summary>
        /// Validates the license, activating it if required.
        /// </summary>
        /// <returns><c>true</c> if the license is valid; otherwise, <c>false</c>.</returns>
        private async Task<bool> ValidateLicense()
        {
            Log.Debug("Started ValidateLicense");

            ILicenseStatus status = ((ILicenseValidator)LicenseOperator).Validate(null);

            // An expired support period still counts as a usable licence. Activation is attempted
            // only when the licence is neither valid nor only support-expired.
            if (status.IsValid || status.IsSupportExpired)
            {
                return true;
            }

            return await ActivateLicense();
        }

        /// <summary>
        /// Activates the license.
        /// </summary>
        /// <returns><c>true</c> if the activation was successful; otherwise, <c>false</c>.</returns>
        private async Task<bool> ActivateLicense()
        {
            // The splash screen is closed so the activation UI is not hidden behind it. It is
            // shown again only after a successful activation.
            SplashScreen?.Close();

            // Activate the license server (if license exists)
            bool? validLicense = TryActivateLicense();

            // A cancelled activation (null) is treated the same as a failed one (false): the user
            // is told and start-up stops.
            if (validLicense == true)
            {
                // Show the splash screen
                if (SplashScreen != null)
                {
                    await SplashScreen.Show();
                }

                return true;
            }

            HandleInvalidLicense();

            return false;
        }

        /// <summary>
        /// Shuts down the application.
        /// </summary>
        /// <param name="closeReason">The reason for a shutdown.</param>
        /// <returns>A task.</returns>
        public Task RequestShutdown(Choice closeReason = Choice.First)
        {
            Log.Debug($"Shutdown({closeReason})");

            // A normal close asks for a logout only when the security component requires explicit
            // authentication. Otherwise it is turned into a full shutdown, because logging out
            // would leave nothing to sign back into.
            if ((closeReason == Choice.First) && (!ApplicationSecurity.RequiresExplicitAuthentication()))
            {
                closeReason = Choice.Second;
            }

            // Choice.First logs the user out and keeps the process running. Any other value goes
            // through InternalShutDown and ends the process.
            return closeReason == Choice.First
                    ? ApplicationSecurity.Logout()
                    : InternalShutDown();
        }

        /// <summary>
        /// Performs the real shut down.
        /// </summary>
        /// <returns>A task.</returns>
        private async Task InternalShutDown()
        {
            // This guard makes repeated shutdown requests harmless. The flag is set before any
            // resource is released, so a second call cannot release the mutex twice or dispose the
            // container twice. StartAsync also checks the flag and refuses to start once shutdown
            // has begun.
            if (IsShuttingDown)
            {
                return;
            }

            IsShuttingDown = true;

            Log.Debug($"Shutting down MADE (Process ID: {Process.GetCurrentProcess().Id})");

            // The mutex is released before the components are shut down, so a new copy of the
            // application can start as soon as this one begins exiting. The field is null if
            // start-up never reached the single-instance check.
            mutex?.ReleaseMutex();

            ShutdownComponents();

            Application.Shutdown();
        }

        /// <summary>
        /// Shuts down the data system and disposes the container.
        /// </summary>
        private void ShutdownComponents()
        {
            // Failures while releasing data or disposing the container are only logged, so
            // Application.Shutdown is still reached and the process exits.
            try
            {
                ShutdownData();

                Container.Dispose();
            }
            catch (Exception e)
            {
                Log.Error("Exception on Shutdown.", e);
            }
        }

        /// <summary>
        /// Shutdowns the data system.
        /// </summary>
        private void ShutdownData()
        {
            // The view model is resolved only when a main window exists. If start-up stopped
            // earlier, resolving it during shutdown would create an instance just to dispose its
            // step.
            if (Application.MainWindow != null)
            {
                // Release the file system handle that is held by the ViewModel.
                Container.Resolve<MainWindowViewModel>().SelectedStep?.Dispose();
            }
        }

        /// <summary>
        /// Activates the license.
        /// </summary>
        /// <returns><c>null</c> if process got cancelled, <c>true</c> if activation was successful; otherwise, <c>false</c>.</returns>
        private bool? TryActivateLicense()
        {
            try
            {
                return LicenseOperator.Activate(null);
            }
            catch (Exception e)
            {
                Log.Error("Failed to activate the license.", e);

                // An exception during activation counts as a failed activation rather than ending
                // start-up with an error.
                return false;
            }
        }

        /// <summary>
        /// Handles the situation when the license is determined as invalid after startup.
        /// </summary>
        private void HandleInvalidLicense()
        {
            MessageBoxResult result = MessageBoxManager.Show("Activation process was not successful. The application will be closed.", "Invalid License", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
