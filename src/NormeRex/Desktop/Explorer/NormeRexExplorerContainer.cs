/*
 * Builds the Explorer's dependency container by registering, in the constructor, the application
 * configuration, the Nivo automation session and its settings, helper services, wizard and step
 * view models, views and the WPF Application type. Most entries are singletons. The session
 * settings come from a factory that resolves other registrations from the container, and the page
 * steps are keyed by name so each can be resolved separately.
 */
namespace NormeRex.Desktop.Explorer
{
   using NormeRex.PlugIns;

   public class NormeRexExplorerContainer : NormeRex.Desktop.Shared.NormeRexDesktopContainer
   {
      public NormeRexExplorerContainer()
      {
         this.RegisterInstance<PlugIns.Security.ApplicationConfiguration>(new PlugIns.Security.ApplicationConfiguration("NormeRex Desktop Explorer", false));
         this.RegisterSingleton<NormeRex.Desktop.Nivo.Automation.INivoPages, global::App.PackageSignatures.NivoPages>();
         // SessionSettings combines the measurements folder from IAssayData with a fixed user
         // name, a false flag and the NivoShowBrowser setting. Both IAssayData and
         // IExplorerSettings must therefore be resolvable from this container or its base when the
         // factory runs.
         this.RegisterFactory<global::NormeRex.Desktop.Nivo.Automation.SessionSettings>((NormeRex.PlugIns.IDependencyContainer c) =>
         {
            var configurationProvider = c.Resolve<NormeRex.PlugIns.Configuration.IExplorerSettings>();
            return new NormeRex.Desktop.Nivo.Automation.SessionSettings(c.Resolve<NormeRex.PlugIns.Configuration.IAssayData>().MeasurementsFolderPath, "Test User", false, configurationProvider.NivoShowBrowser);
         }, FactoryLifetimes.Container);
         this.RegisterSingleton<NormeRex.Desktop.Nivo.Automation.Session>();

         this.RegisterType<NormeRex.Desktop.Nivo.Launcher.Configuration.INivoSettingsProvider, NormeRex.Desktop.Nivo.Launcher.Configuration.FileNivoSettingsProvider>(TypeLifetimes.Container);
         this.RegisterSingleton<NormeRex.Desktop.Explorer.Helpers.SearchEngine>();
         this.RegisterSingleton<NormeRex.Desktop.Explorer.Helpers.PortableSettingsProvider>();
         this.RegisterSingleton<NormeRex.Desktop.Explorer.ViewModels.DiagnosticLogsViewModel>();
         this.RegisterSingleton<NormeRex.Desktop.Explorer.Launch.WindowSingleInstanceEngine>();
         this.RegisterSingleton<NormeRex.Macro.Desktop.IRootMacroSource, global::App.PackageSignatures.MacroRootSource>();
         this.RegisterSingleton<NormeRex.Desktop.QualityControl.Wizard.QualityControlWizard>();
         this.RegisterSingleton<NormeRex.Desktop.QualityControl.Wizard.QualityControlWizardContextFactory>();
         this.RegisterSingleton<NormeRex.Desktop.Nivo.Launcher.ViewModels.MainWindowViewModel>();
         this.RegisterSingleton<NormeRex.Desktop.Explorer.ViewModels.WelcomeStepViewModel>();
         // The base type PageStepViewModel is registered twice, under the keys welcome and nivo,
         // so consumers select a step by key. WelcomeStepViewModel is also registered without a
         // key on the line above.
         this.RegisterSingleton<NormeRex.Desktop.Explorer.ViewModels.PageStepViewModel, NormeRex.Desktop.Explorer.ViewModels.WelcomeStepViewModel>("welcome");
         this.RegisterSingleton<Desktop.Explorer.ViewModels.PageStepViewModel, Desktop.Explorer.ViewModels.NivoStepViewModel>("nivo");
         this.RegisterSingleton<NormeRex.Desktop.Explorer.ViewModels.SearchResultsStepViewModel>();
         this.RegisterSingleton<NormeRex.Desktop.Explorer.Views.FileExplorerControl>();
         // Unlike the neighbouring singletons, folder steps use a PerResolve lifetime.
         this.RegisterType<NormeRex.Desktop.Explorer.ViewModels.FolderStepViewModel>(TypeLifetimes.PerResolve);
         // This is a different class from the launcher MainWindowViewModel registered above,
         // despite the same class name.
         this.RegisterSingleton<NormeRex.Desktop.Explorer.ViewModels.MainWindowViewModel>();
         this.RegisterSingleton<NormeRex.Desktop.Explorer.Views.MainWindow>();
         this.RegisterSingleton<NormeRex.PlugIns.Desktop.IMainWindow, NormeRex.Desktop.Explorer.Views.MainWindow>();
         this.RegisterSingleton<global::System.Windows.Application, NormeRex.Desktop.Explorer.App>();
      }
   }
}
