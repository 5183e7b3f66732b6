/*
 * Registers the import wizard's services, view models and settings providers in a dependency
 * container, most of them as singletons. It returns the same container, so registration can be
 * chained with other calls.
 */
using NormeRex;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.Common.Desktop.Interfaces;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.ProtocolWizard.ViewModels;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.DataImport;
using NormeRex.Macro;

namespace ImportWizard
{
    internal static class ContainerExtensions
    {
        /// <summary>
        /// Extension method that adds the registrations to the container it is given and does not
        /// create a new one.
        /// </summary>
        public static IDependencyContainer RegisterServices(
            this IDependencyContainer container)
        {
            container.RegisterSingleton<IAssayConfiguration, WizardAssayConfiguration>();
            container.RegisterSingleton<IHasCreationDate, CreationStamp>();
            container.RegisterSingleton<IScriptImportSettingsProvider, GlobalScriptImportSettingsProvider>();
            container.RegisterSingleton<ImportService>();
            container.RegisterSingleton<ProtocolWizardStep>();
            container.RegisterSingleton<IMetadataProvider, MetadataProvider>();
            container.RegisterSingleton<IAssayPackageExports, PackageExports>();
            container.RegisterSingleton<MacroEditor>();
            container.RegisterType<IMacroEditor, MacroEditor>(TypeLifetimes.Hierarchy);
            container.RegisterSingleton<IRootMacroSource, DesktopMacroSource>();
            container.RegisterSingleton<NormeRex.Common.Desktop.Interfaces.HostStateManager>();
            container.RegisterSingleton<IHostState, HostStateManager>();
            container.RegisterSingleton<IHostStateManager, HostStateManager>();
            container.RegisterSingleton<ProtocolWizardViewModel>();
            container.RegisterSingleton<WizardViewModel>();

            // Returns the container that was passed in, so further registration calls can be
            // chained.
            return container;
        }
    }
}
