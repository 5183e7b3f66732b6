/*
 * Builds a fill settings view model seeded from stored user settings: Create resolves the
 * UserSettings instance from the container and copies six of its values into a new
 * FillEditSettingsViewModel, which also receives the container itself.
 */
namespace FillSettingsEditorHost
{
    using NormeRex.Desktop.Controls.LayoutEditor.FillSettings;
    using NormeRex.Desktop.Controls.LayoutEditor.Models;
    using NormeRex.PlugIns;

    class FillEditSettingsFactory
    {
        readonly IDependencyContainer dependencyContainer;

        public FillEditSettingsFactory(IDependencyContainer container)
        {
            dependencyContainer = container;
        }

        global::NormeRex.PlugIns.IDependencyContainer Container
        {
            get
            {
                return dependencyContainer;
            }
        }

        public FillEditSettingsViewModel Create()
        {
            // Read on each call, so every new view model copies whatever the settings hold at that
            // moment.
            var userSettings = Container.Resolve<UserSettings>();
            return new FillEditSettingsViewModel(Container)
            {
                Replicates = userSettings.Replicates,
                IsFillDirectionByRow = userSettings.FillDirection,
                IsIncrement = userSettings.IsIncrement,
                IsRectangularFill = userSettings.RectangularFill,
                IsShowNextTime = userSettings.DisplaySettings,
                IsRepFillDirectionByRow = userSettings.ReplicatesDirection
            };
        }
    }
}
