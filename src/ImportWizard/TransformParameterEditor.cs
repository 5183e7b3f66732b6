/*
 * Lists transform parameter entries for an analysis section, shows only those whose MTA XPath is
 * usable, and keeps their values in step with the DataHub in both directions. The constructor
 * wraps every section entry in a view model, and SubscribeToPermissions hooks the hub's events and
 * runs the first load. User edits go from OnEntryParameterChanged into the hub, while hub
 * notifications come back through SetViewModelData. Two private flags and
 * AssaySectionViewModel.Initialized are raised around each write so the events it causes are not
 * handled again.
 */
using GalaSoft.MvvmLight.Threading;

using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Data;
using NormeRex.PlugIns;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ImportWizard {
    internal class TransformParameterEditor : AnalysisSection, ITransformParameterSection {
        /// <summary>
        /// While true, SetViewModelData ignores incoming data, so a value this class is writing to
        /// the hub is not echoed back into the view models.
        /// </summary>
        private bool _bTransformParamaterLoop;
        /// <summary>
        /// While true, OnDataRefreshReason skips rebuilding, so an XPath write made here does not
        /// trigger a nested UpdateEntries.
        /// </summary>
        private bool _bUpdatingParameters;

        /// <summary>
        /// Holds only the entries that pass CanUseMtaXpath; it is exposed through Entries and
        /// rebuilt on each UpdateEntries.
        /// </summary>
        private readonly ObservableCollection<ParamEntryViewModel> _observableEntries = new ObservableCollection<ParamEntryViewModel>();
        /// <summary>
        /// Every entry from the section, built once; filtered entries stay here and stay
        /// subscribed.
        /// </summary>
        private readonly List<ParamEntryViewModel> _allEntries = new List<ParamEntryViewModel>();

        public TransformParameterEditor(IDependencyContainer depContainer, ParamEntrySection sectionRef)
            : base(depContainer, sectionRef) {

            foreach (var entry in sectionRef.Entries) {
                var viewModel = new ParamEntryViewModel(entry);
                viewModel.EntryParameterChanged += OnEntryParameterChanged;
                _allEntries.Add(viewModel);
            }
        }

        public IEnumerable<ParamEntryViewModel> Entries { get { return _observableEntries; } }

        private void UpdateEntries () {
            UpdateEntries(false);
        }

        /// <summary>
        /// With bLoadOnly true, each visible entry's stored table data is written into its XPath as
        /// CSV; with false, an XPath value that exists is copied into the run-details parameter
        /// data. The section is enabled only if at least one entry is visible.
        /// </summary>
        private void UpdateEntries(bool bLoadOnly) {
            _observableEntries.Clear();
            foreach (var paramEntry in _allEntries) {
                if (CanUseMtaXpath(paramEntry)) {
                    _observableEntries.Add(paramEntry);
                    // Without a hub, entries are listed but nothing is synchronized.
                    if (DataHub == null) {
                        continue;
                    }
                    if (bLoadOnly) {
                        var paramString = CsvFormatter.ConvertToCsv(DataHub.GetTransformParameterDataByHeader(paramEntry.Details).Data, CultureInfoHolder.Value);
                        // The flags cover the XPath write so any refresh event it raises is
                        // ignored by OnDataRefreshReason.
                        _bUpdatingParameters = true;
                        AssaySectionViewModel.Initialized = true;
                        DataHub.UpdateMTAXPathValue(paramEntry.Details.MtaXPath, paramString, true);
                        _bUpdatingParameters = false;
                        AssaySectionViewModel.Initialized = false;
                    }
                    else {
                        string transXPathValue;
                        if (DataHub.TryGetMtaxPathValue(paramEntry.Details.MtaXPath, out transXPathValue)) {
                            // Suppresses the data-changed echo; LoadCachedEntries below then reads
                            // the values for all visible entries.
                            _bTransformParamaterLoop = true;
                            DataHub.WriteRunDetailsTransformParameterData(paramEntry.Details, transXPathValue);
                            _bTransformParamaterLoop = false;
                        }
                    }
                }
            }
            LoadCachedEntries();
            IsEnabled = _observableEntries.Any();
        }

        /// <summary>
        /// Gives true when there is no hub, when the entry has a TransNum, or when its XPath is
        /// empty; otherwise the hub's check decides, and a null result counts as usable.
        /// </summary>
        private bool CanUseMtaXpath(ParamEntryViewModel paramViewModel) {
            if (DataHub == null) {
                return true;
            }

            if (paramViewModel.Details.TransNum.HasValue || String.IsNullOrEmpty(paramViewModel.Details.MtaXPath)) {
                // Backwards compatibility
                return true;
            }

            var valid = DataHub.ValidateMTAXPath(paramViewModel.Details.MtaXPath);
            return valid ?? true;
        }

        public override void SubscribeToPermissions() {
            // Handlers are removed first so a repeated call does not attach them twice.
            if (DataHub != null) {
                //Unsubscribe and resubscribe so we dont handle the same event twice.
                DataHub.TransformParameterDataChanged -= OnTransformParameterDataChanged;
                DataHub.XmlSourceUpdateRequired -= OnDataRefreshReason;
            }
            base.SubscribeToPermissions();

            if (DataHub != null) {
                DataHub.TransformParameterDataChanged += OnTransformParameterDataChanged;
                DataHub.XmlSourceUpdateRequired += OnDataRefreshReason;
            }
            UpdateEntries(true);
            LoadCachedEntries();
        }

        private void OnDataRefreshReason(object sender, UpdateReason e) { 
            if (!_bUpdatingParameters) {
                if (!AssaySectionViewModel.Initialized) {
                    // Rebuilding changes the observable collection, so the work is sent to the UI
                    // thread.
                    DispatcherHelper.CheckBeginInvokeOnUI(UpdateEntries);
                }
            }
        }

        private void LoadCachedEntries() {
            foreach (var parameterViewModel in _observableEntries) {
                // The read-only state is pushed to each visible entry even when there is no hub.
                parameterViewModel.IsReadOnlyOverride = IsReadOnly;
                if (DataHub == null) {
                    continue;
                }
                var entryData = DataHub.GetTransformParameterDataByHeader(parameterViewModel.Details);
                SetViewModelData(entryData, parameterViewModel);
            }
        }

        protected override bool ComputeReadOnly() {
            return base.ComputeReadOnly() || !Permissions.CanModifyInputData;
        }

        protected override void RefreshReadOnly() {
            base.RefreshReadOnly();
            LoadCachedEntries();
        }

        // Update the parameter values loaded from the XML file
        private void SetViewModelData(TableDataRecord parameterData, ParamEntryViewModel paramVM) {
            if (paramVM == null) {
                return;
            }

            if (_bTransformParamaterLoop) {
                return;
            }

            // Only the first cell is used; no cells gives "", which fails parsing. For example
            // "1.5e3" gives 1500, while "1,5" fails under the invariant culture and sets 0 after a
            // warning.
            var value = parameterData.Data.FirstOrDefault() ?? "";

            double dValue;
            if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dValue)) {
                paramVM.SetData(dValue);
            }
            else {
                Log.Warn($"Parameter was not resolved for Id = {paramVM.Id}. The floating point number was expected, '{value}' was obtained.", LastExceptionHolder.LastException);
                paramVM.SetData(0);
            }
        }

        private void OnTransformParameterDataChanged(object sender, TransformParameterChangedEventArgs e) {
            Log.Debug("Updating table editor data.", LastExceptionHolder.LastException);
            // An entry that is filtered out or unmatched gives null, which SetViewModelData
            // ignores.
            var entry = Entries.OfType<ParamEntryViewModel>().FirstOrDefault(m => m.Details == e.Header);
            SetViewModelData(e.Data, entry);
        }

        /// <summary>
        /// All three flags stay raised through both hub writes and RaiseDataChanged, so none of the
        /// resulting events re-enters this section.
        /// </summary>
        private void OnEntryParameterChanged(object sender, EntryParameterChangedEventArgs e) {
            //Set flags to disable other updates
            _bTransformParamaterLoop = true;
            _bUpdatingParameters = true;
            AssaySectionViewModel.Initialized = true;
            DataHub.WriteRunDetailsTransformParameterData(e.Details, e.Data);
            DataHub.UpdateMTAXPathValue(e.Details.MtaXPath, e.Data, false);
            RaiseDataChanged(false);
            //Restore flags
            _bTransformParamaterLoop = false;
            _bUpdatingParameters = false;
            AssaySectionViewModel.Initialized = false;
        }

        /// <summary>
        /// Only headers of currently visible entries are returned.
        /// </summary>
        public IEnumerable<ITransformParameterHeader> GetParameters() {
            return Entries.Select(e => e.Details);
        }
    }
}
