/*
 * Backs the layout-selection section of an assay configuration. It merges the assay's configured
 * layout and its alternates with the user's saved custom layouts, shows them repacked with the
 * configured sample types in a lazily created selector control, and pushes the chosen layout to
 * DataHub.Layout. User choices go through SelectedLayout, which restarts a delay so only the last
 * choice is applied. Saves, sample-type reloads and external layout changes instead rebuild the
 * lists and select directly. Two flags stop feedback loops: isRefreshingLayouts mutes selector
 * events during rebuilds, and isUpdatingCurrentLayout mutes the DataHub echo of this model's own
 * update.
 */
namespace ImportWizard
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using GalaSoft.MvvmLight.Threading;
    using NormeRex;
    using NormeRex.Data.Layout;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Analysis.Package;
    using NormeRex.Desktop.Dialogs;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Wizard.Steps;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.LayoutRendering;
    using NormeRex.UserLayout.Selector;
    using static NormeRex.Data.Xml.UserLayoutHelpers;

    #endregion

    internal class LayoutManagementSectionViewModel : AssaySectionViewModel, IModelProvider<RacksLayoutSection>, IConfigSection, ILayoutManagementViewModel
    {
        /// <summary>
        /// Created on first access of Selector, on the UI dispatcher; the finalizer checks
        /// IsValueCreated so it does not force creation.
        /// </summary>
        private readonly Lazy<UserLayoutSelectorControl> selector;

        /// <summary>
        /// Layout last reported by DataHub. RebuildLayouts appends it to displayedLayouts when no
        /// listed layout matches it, so in that case it has no entry in sourceLayouts.
        /// </summary>
        private BaseLayout currentLayout;

        /// <summary>
        /// True while lists are rebuilt and the selector is resynced, so selector events raised
        /// meanwhile don't change the selection.
        /// </summary>
        private bool isRefreshingLayouts;

        private BaseLayout assayConfigLayout;

        private IList<BaseLayout> assayConfigAlternateLayouts;

        private BaseLayout selectedLayout;

        private readonly RacksLayoutSection model;

        /// <summary>
        /// True only while OnUpdateLayoutDelayElapsed pushes the selection to DataHub, so
        /// OnUserLayoutChanged skips the event caused by that push.
        /// </summary>
        private bool isUpdatingCurrentLayout;

        /// <summary>
        /// Restarted on each user selection; when it elapses the selection is applied, so rapid
        /// changes lead to one update carrying the last choice.
        /// </summary>
        private readonly DelayOperationEngine updateLayoutDelay = new DelayOperationEngine(1d);

        private readonly List<BaseLayout> customLayouts = new List<BaseLayout>();

        /// <summary>
        /// Unrepacked layouts in displayed order: index i here is the source of
        /// displayedLayouts[i], which FindSourceLayout relies on.
        /// </summary>
        private readonly List<BaseLayout> sourceLayouts = new List<BaseLayout>();

        /// <summary>
        /// Bound to the selector's Items, so rebuilding this collection updates the control.
        /// </summary>
        private readonly ObservableCollection<BaseLayout> displayedLayouts =
            new ObservableCollection<BaseLayout>();

        public LayoutManagementSectionViewModel(IDependencyContainer container, RacksLayoutSection section)
            : base(container, section)
        {
            model = section;
            updateLayoutDelay.Elapsed += OnUpdateLayoutDelayElapsed;
            selector = new Lazy<UserLayoutSelectorControl>(CreateSelectorOnUiThread);
            DataHub.Layout.PlateDataContainerChanged += OnPlateDataContainerChanged;
        }

        public UserLayoutSelectorControl Selector => selector.Value;

        public IEnumerable<BaseLayout> Layouts => displayedLayouts;

        public BaseLayout SelectedLayout
        {
            get
            {
                return selectedLayout;
            }

            set
            {
                SetSelectedLayout(value);
                // Path for user selections; programmatic selections call SetSelectedLayout
                // directly and skip the delayed update.
                updateLayoutDelay.Restart();
            }
        }

        public int SelectedLayoutIndex
        {
            get
            {
                return displayedLayouts.IndexOf(SelectedLayout);
            }

            set
            {
                // Ignores the current index and anything out of range, so -1 or a stale index
                // leaves the selection unchanged and doesn't restart the delay.
                if (value != SelectedLayoutIndex && value > -1 && value < displayedLayouts.Count)
                {
                    SelectedLayout = displayedLayouts[value];
                }
            }
        }

        public bool IsLayoutSelected => SelectedLayout != null;

        public bool SingleCreateButtonMode
        {
            get
            {
                // True in rack mode or when more than one plate container is active; otherwise
                // follows the plex-container setting.
                return IsRack ? true : HasMultiplePlateData ? true : UsePlexContainers;
            }
        }

        public bool UsePlexContainers => DataHub.Measurements.UsePlexContainers;

        /// <summary>
        /// Only custom layouts are editable: assay-config layouts map to a non-custom source, and
        /// an appended currentLayout has no source entry and maps to null.
        /// </summary>
        public bool CanEditSelectedLayout =>
            customLayouts.Contains(FindSourceLayout(SelectedLayout));

        /// <summary>
        /// Gets a value indicating whether [has multiple plate data].
        /// </summary>
        public bool HasMultiplePlateData =>
            DataHub.Parameters.IsMultipleContainerModeAllowed
            && DataHub.Layout.ActiveContainerCollection.Count > 1;

        public assayLayouts LayoutConfiguration => DataHub.Layout.LayoutDetails;

        public bool IsRack => DataHub.Measurements.IsRack;

        public RacksLayoutSection Model => model;

        /// <summary>
        /// Pushes the selection to DataHub with isUpdatingCurrentLayout set so the resulting
        /// UserLayoutChanged is ignored, then reports the section data as changed. SaveLayout and
        /// ReloadLayouts call it directly with null to apply at once instead of waiting for the
        /// delay.
        /// </summary>
        private void OnUpdateLayoutDelayElapsed(object state)
        {
            isUpdatingCurrentLayout = true;
            DataHub.Layout.UpdateCurrentLayout(SelectedLayout);
            isUpdatingCurrentLayout = false;
            RaiseDataChanged(false);
        }

        /// <summary>
        /// Creates the new layout.
        /// </summary>
        /// <param name="layout">The layout.</param>
        public void CreateNewLayout(UserLayoutType layout)
        {
            SaveLayout(layout.ToLayoutDetailsBase());
        }

        /// <summary>
        /// Edits the selected layout.
        /// </summary>
        /// <param name="layout">The layout.</param>
        public void EditSelectedLayout(UserLayoutType layout)
        {
            SaveLayout(layout.ToLayoutDetailsBase(), SelectedLayout);
        }

        /// <summary>
        /// Saves a new layout, or replaces the custom source behind originalLayout, then rebuilds
        /// and selects the saved layout repacked with the sample types, the form in which it
        /// appears in displayedLayouts. isRefreshingLayouts stays set until the update is applied,
        /// so the selector sync doesn't start a second, delayed update.
        /// </summary>
        private void SaveLayout(BaseLayout newLayout, BaseLayout originalLayout = null)
        {
            if (newLayout == null)
            {
                return;
            }

            if (originalLayout != null)
            {
                // The source is looked up because originalLayout is the repacked displayed copy,
                // not the stored custom layout.
                BaseLayout sourceLayout = FindSourceLayout(originalLayout);
                DataHub.Layout.CustomUserLayouts.Replace(sourceLayout, newLayout);
            }
            else
            {
                DataHub.Layout.CustomUserLayouts.AddAndSave(
                    newLayout,
                    Package.GetOriginalPackageNameNoExt());
            }

            LoadCustomLayouts();

            isRefreshingLayouts = true;

            RebuildLayouts();

            SelectLayout(newLayout.RepackWithSampleTypes(DataHub.GetConfigSampleTypes()));

            SyncSelector();

            OnUpdateLayoutDelayElapsed(null);

            isRefreshingLayouts = false;
        }

        /// <summary>
        /// Detaches the selector handler only if the control exists; reading Value otherwise would
        /// create it on the UI thread.
        /// </summary>
        ~LayoutManagementSectionViewModel()
        {
            if (selector.IsValueCreated)
            {
                selector.Value.SelectedItemChanged -=
                    OnSelectorSelectedItemChanged;
            }
        }

        /// <summary>
        /// Maps a displayed layout to its unrepacked source by position. Example: if
        /// displayedLayouts[3] matches, sourceLayouts[3] is returned; no match, or a match on an
        /// appended currentLayout past the end of sourceLayouts, gives null.
        /// </summary>
        private BaseLayout FindSourceLayout(BaseLayout layout)
        {
            BaseLayout displayed = displayedLayouts.FirstOrDefault(
                candidate => BaseLayoutComparer.Equals(candidate, layout));

            if (displayed == null)
            {
                return null;
            }

            int index = displayedLayouts.IndexOf(displayed);
            return sourceLayouts.ElementAtOrDefault(index);
        }

        /// <summary>
        /// Runs after the sample types change. The repacked layouts then differ, so the previous
        /// selection is found again by comparing containers with LayoutContainersEqual rather than
        /// BaseLayoutComparer; if nothing matches, the selection becomes null.
        /// </summary>
        private void ReloadLayouts()
        {
            BaseLayout previousLayout = SelectedLayout;

            LoadAssayConfigLayouts();

            LoadCustomLayouts();

            isRefreshingLayouts = true;

            RebuildLayouts();

            BaseLayout displayed = displayedLayouts
                .FirstOrDefault(
                    candidate => LayoutContainersEqual(
                        candidate,
                        previousLayout));
            SetSelectedLayout(displayed);

            SyncSelector();

            OnUpdateLayoutDelayElapsed(null);

            isRefreshingLayouts = false;
        }

        private void LoadAssayConfigLayouts()
        {
            var tuple = DataHub.Layout.GetAssayConfigLayouts();

            assayConfigLayout = tuple.Item1;
            assayConfigAlternateLayouts = tuple.Item2;
            // Repacked again so it matches displayed copies built with the current sample types.
            currentLayout = currentLayout
                ?.RepackWithSampleTypes(DataHub.GetConfigSampleTypes());
        }

        private void LoadCustomLayouts()
        {
            customLayouts.Clear();
            customLayouts.AddRange(DataHub.Layout.CustomUserLayouts);
        }

        /// <summary>
        /// With plex containers only non-multiple layouts are kept, otherwise every custom layout
        /// is allowed; assay-config layouts aren't filtered by this.
        /// </summary>
        private bool IsLayoutAllowed(Layout layout)
        {
            if (UsePlexContainers)
            {
                return !layout.IsMultiple;
            }

            return true;
        }

        /// <summary>
        /// Order is the assay-config layout, its alternates, then the allowed custom layouts.
        /// Displayed entries are the same items repacked with the configured sample types, keeping
        /// indices aligned with sourceLayouts; currentLayout is appended last only if no entry
        /// matches it.
        /// </summary>
        private void RebuildLayouts()
        {
            sourceLayouts.Clear();
            if (assayConfigLayout != null)
            {
                sourceLayouts.Add(assayConfigLayout);
            }

            if (assayConfigAlternateLayouts != null)
            {
                sourceLayouts.AddRange(assayConfigAlternateLayouts);
            }

            foreach (BaseLayout customLayout in 
                customLayouts.Where(candidate => IsLayoutAllowed(candidate.ToLayout())))
            {
                sourceLayouts.Add(customLayout);
            }

            SampleType[] sampleTypes = DataHub.GetConfigSampleTypes();

            displayedLayouts.Clear();
            foreach (BaseLayout layout in sourceLayouts)
            {
                BaseLayout repacked = layout.RepackWithSampleTypes(sampleTypes);
                displayedLayouts.Add(repacked);
            }

            if (currentLayout != null)
            {
                if (!displayedLayouts.Contains(currentLayout, UserLayoutHelpers.BaseLayoutComparer))
                {
                    displayedLayouts.Add(currentLayout.RepackWithSampleTypes(sampleTypes));
                }
            }
        }

        private void OnSelectorSelectedItemChanged(object sender, SelectedIndexChangedEventArgs eventArgs)
        {
            // Negative indices (no selection) and events raised during a refresh are ignored. The
            // index is read from the selector and set through SelectedLayoutIndex, so the delayed
            // update runs.
            if (eventArgs.SelectedIndex > -1 && !isRefreshingLayouts)
            {
                SelectedLayoutIndex = Selector.SelectedItemIndex;
            }
        }

        public override void SubscribeToPermissions()
        {
            base.SubscribeToPermissions();

            // Removing first keeps a single subscription even if this is called more than once.
            DataHub.Layout.UserLayoutChanged -= OnUserLayoutChanged;
            DataHub.Layout.UserLayoutChanged += OnUserLayoutChanged;
            LoadAssayConfigLayouts();
            LoadCustomLayouts();

            currentLayout = DataHub.Layout.CurrentBaseLayout;
            // The repack must happen before RebuildLayouts, and it gives null if there is no current
            // layout.
            BaseLayout repackedLayout =
                currentLayout
                    ?.RepackWithSampleTypes(
                        DataHub.GetConfigSampleTypes());

            RebuildLayouts();

            // A null repackedLayout selects the first displayed layout.
            SelectLayout(repackedLayout);
        }

        private void OnUserLayoutChanged(object sender, PlateLayoutChangedEventArgs eventArgs)
        {
            if (isUpdatingCurrentLayout)
            {
                return;
            }

            // Marshalled to the UI thread because the work changes the collection bound to the
            // selector and the selector itself.
            DispatcherHelper.CheckBeginInvokeOnUI(delegate { ApplyChangedLayout(eventArgs.Layout); });
        }

        /// <summary>
        /// Rebuilds from the current custom layouts and selects the layout DataHub reported; a
        /// layout not in the list becomes currentLayout and is appended repacked. The selector
        /// handler is detached while its index is set, so this selection doesn't go through
        /// SelectedLayout and restart the delayed push back to DataHub.
        /// </summary>
        private void ApplyChangedLayout(BaseLayout layout)
        {
            LoadCustomLayouts();
            RebuildLayouts();
            BaseLayout displayed = displayedLayouts
                .FirstOrDefault(
                    candidate => BaseLayoutComparer.Equals(
                        candidate,
                        layout));

            if (displayed == null)
            {
                currentLayout = layout;
                SampleType[] sampleTypes = DataHub.GetConfigSampleTypes();
                displayed = layout.RepackWithSampleTypes(sampleTypes);
                displayedLayouts.Add(displayed);
            }

            Selector.SelectedItemChanged -= OnSelectorSelectedItemChanged;
            SelectLayout(displayed);
            Selector.SelectedItemIndex = SelectedLayoutIndex;
            Selector.SelectedItemChanged +=
                OnSelectorSelectedItemChanged;
        }

        private UserLayoutSelectorControl CreateSelectorOnUiThread()
        {
            // Invoke blocks until the UI thread has built the control, so Selector can be read
            // first from any thread.
            return DispatcherHelper.UIDispatcher
                .Invoke(CreateSelector);
        }

        private UserLayoutSelectorControl CreateSelector()
        {
            var control = new UserLayoutSelectorControl
            {
                Columns = 2,
                Rows = 3,
                SizingMethod = ItemSizingMethod.Fill,
                PositionType = PositionType.Circle,
                ItemCaptions = StringSequenceHolder.Value
            };
            // Position headers are shown except in rack mode.
            control.UsePositionHeaders = !DataHub.Parameters.RackMode;
            control.ItemsBorder = 5;
            control.ItemsMargin = 5;
            control.Items = displayedLayouts;
            control.SelectedItemChanged +=
                OnSelectorSelectedItemChanged;
            return control;
        }

        private void SelectLayout(BaseLayout layout)
        {
            // Falls back to the given layout when no displayed entry matches it; a null layout
            // selects index 0, the first displayed entry.
            BaseLayout match =
                displayedLayouts
                    .FirstOrDefault(
                        candidate => BaseLayoutComparer.Equals(
                            candidate,
                            layout))
                ?? layout;

            BaseLayout target = match;
            var index = target != null ? displayedLayouts.IndexOf(target) : 0;
            SetSelectedLayout(displayedLayouts[index]);
        }

        /// <summary>
        /// Sets the selection without restarting the delay and notifies each property that depends
        /// on it.
        /// </summary>
        private void SetSelectedLayout(BaseLayout layout)
        {
            selectedLayout = layout;

            RaisePropertyChanged(() => SelectedLayout);
            RaisePropertyChanged(() => SelectedLayoutIndex);
            RaisePropertyChanged(() => CanEditSelectedLayout);
            RaisePropertyChanged(() => HasMultiplePlateData);
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // Pushes the current selection to the selector each time the section is activated.
            SyncSelector();
        }

        private void SyncSelector()
        {
            // Exceptions from the control are swallowed, so a failed sync leaves the selector as
            // it was and the caller continues.
            try
            {
                Selector.SelectedItemIndex = SelectedLayoutIndex;
                // Scrolling is skipped when there is no selection (-1).
                if (SelectedLayoutIndex > -1)
                {
                    Selector.ScrollIntoView(SelectedLayoutIndex);
                }
            }
            catch (Exception)
            {
            }
        }

        public void ShowSampleTypesDialog(Window owner)
        {
            // The audit trail entry is added before the dialog opens, whether or not the user
            // confirms.
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SelectSampleTypes);
            var sampleTypeEditorWindow = (Window)Container.Resolve<SampleTypeEditorWindow>();
            sampleTypeEditorWindow.DataContext =
                Container.Resolve<SampleTypeSelectionViewModel>();
            sampleTypeEditorWindow.Owner = owner;
            // Lists are reloaded only when the dialog returns true; false or null leaves them as
            // they were.
            if (sampleTypeEditorWindow.ShowDialog().GetValueOrDefault())
            {
                ReloadLayouts();
            }
        }

        /// <summary>
        /// SingleCreateButtonMode depends on the active container count, so it is re-evaluated when
        /// plate containers change.
        /// </summary>
        private void OnPlateDataContainerChanged(object sender, PlateAllChangeEventArgs eventArgs)
        {
            RaisePropertyChanged(() => SingleCreateButtonMode);
        }
    }
}
