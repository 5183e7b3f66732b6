/*
 * Registers the layout editor's types on a container and returns that same container so calls can
 * be chained. The fill settings view model is not constructed directly: its factory delegate
 * resolves FillEditSettingsFactory and calls Create, which in turn resolves the UserSettings
 * singleton.
 */
using FillSettingsEditorHost;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls.LayoutEditor.FillSettings;
using NormeRex.Desktop.Controls.LayoutEditor.Models;
using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Controls.LayoutEditor
{
    public static class ContainerExtensions
    {
        public static IDependencyContainer RegisterEditorTypes(this IDependencyContainer container)
        {
            container.RegisterSingleton<UserSettings>();
            container.RegisterSingleton<FillEditSettingsFactory>();
            container.RegisterFactory<FillEditSettingsViewModel>(c => c.Resolve<FillEditSettingsFactory>().Create(), FactoryLifetimes.Container);
            container.RegisterSingleton<IPlateEventSource, FillSettingsEditorPresenter>();
            container.RegisterSingleton<UndoRedoStack<Data.Layout.LayoutDetails.Layout>>();
            
            return container;
        }
    }
}
