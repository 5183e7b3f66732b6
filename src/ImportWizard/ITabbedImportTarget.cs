using System.Windows;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// The measurements section, whose import targets are shown on tabs: the tab selected tells the analysis view model
    /// which of the section's targets an import goes to.
    /// </summary>
    internal partial class ITabbedImportTarget : AssaySectionViewModel
    {
        private int selectedTabIndex;

        public ITabbedImportTarget(IDependencyContainer container, MeasurementSection section)
            : base(container, section)
        {
            // One flag view model for the program: the first resolve registers it, so the analysis view model's flag
            // panel, resolved after the sections are made, shows the same list.
            Flagging = container.ResolveOrCreate(c => c.Resolve<FlaggingViewModel>());
        }

        /// <summary>The flags of the measurements, which the section's view shows on the measurements editor.</summary>
        public FlaggingViewModel Flagging { get; }

        /// <summary>The element that takes the section's input: the measurements editor of the section's view.</summary>
        public IInputElement InputElement { get; set; }

        /// <summary>The tab selected.</summary>
        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                if (selectedTabIndex == value)
                    return;
                selectedTabIndex = value;
                RaisePropertyChanged(() => SelectedTabIndex);
            }
        }
    }
}
