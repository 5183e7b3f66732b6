using System;
using System.Windows;
using Conversions;
using NormeRex.Desktop.QuickProtocolEditor.Core;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Notifications;
using SplashScreen = NormeRex.Desktop.Controls.SplashScreen;

namespace NormeRex.Desktop.QuickProtocolEditor
{
    /// <summary>
    /// Builds the editor's container, shows the splash and hands the command line to <see cref="Workflow"/>;
    /// the program ends when the workflow returns.
    /// </summary>
    public partial class App : Application
    {
        private readonly IDependencyContainer _container = new QuickProtocolEditorContainer();

        private IDependencyContainer Container => _container;

        private async void App_OnStartup(object sender, StartupEventArgs e)
        {
            var splash = Container.Resolve<IPopupControllerFactory>().Create(() => new SplashScreen());
            _ = splash.Show();
            await new Workflow(Container).Run(e.Args, splash);
            Shutdown();
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            (Container as IDisposable)?.Dispose();
        }
    }
}
