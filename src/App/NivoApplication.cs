/*
 * Startup fills one dependency container before any window exists: settings built from the command
 * line, the page source, the session and the view model. Then it resolves the main window from
 * that same container and shows it. The registrations must come before that resolve, because the
 * window's constructor resolves the view model from a container.
 */
using System;
using System.Linq;
using System.Windows;
using NormeRex;
using NormeRex.Desktop.Nivo.Automation;
using NormeRex.Desktop.Nivo.Launcher.Configuration;
using NormeRex.Desktop.Nivo.Launcher.ViewModels;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;

namespace App {
    public partial class NivoApplication : System.Windows.Application {
        #region Fields

        private readonly NormeRex.PlugIns.IDependencyContainer container = new NormeRexDesktopContainer();

        #endregion

        #region Properties

        private NormeRex.PlugIns.IDependencyContainer Container => container;
        
        /// <summary>
        /// Resolved anew on each access rather than cached here.
        /// </summary>
        private IAssayData AssayData => Container.Resolve<IAssayData>();

        #endregion

        #region Event Handlers
        private void App_OnStartup(object sender, StartupEventArgs e) {
            // The local and the property both point to the same container, so registrations made
            // through either are shared.
            var c = Container;
            c.RegisterSingleton<MainWindow2>();

            string nivoPagesZipURL =
                "https://files.example/temp/Nivo/202/main.html";

            // Settings, pages, the window, the session and the view model go into the one container,
            // from which the view model resolves the session.
            Container.RegisterInstance(GetSettings(e.Args));
            // The fixed page address is handed over unchanged and comes back as the home page from
            // GetHome.
            Container.RegisterInstance<INivoPages>(new NivoPages(nivoPagesZipURL));
            c.RegisterSingleton<Session>();
            c.RegisterSingleton<MainWindowViewModel>();
            c.RegisterType<INivoSettingsProvider, FileNivoSettingsProvider>(TypeLifetimes.Container);

            // This comes last because every registration above must exist when the window and its
            // view model are built.
            MainWindow = c.Resolve<MainWindow2>();
            MainWindow.Show();
        }
        #endregion


        /// <summary>
        /// The flag passed last is true only when the /showbrowser switch was given.
        /// </summary>
        private SessionSettings GetSettings(string[] args) => new SessionSettings(AssayData.MeasurementsFolderPath, "Test User", false, CheckArgument(args));

        /// <summary>
        /// A null or empty array gives false, since the lifted comparison of a null length is
        /// false; for example, an argument of /ShowBrowser matches because case is ignored.
        /// </summary>
        private static bool CheckArgument(string[] args) => (args?.Length > 0) && args.Any(arg => string.Equals(arg, "/showbrowser", StringComparison.OrdinalIgnoreCase));
    }
}
