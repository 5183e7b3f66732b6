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
        }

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
