/*
 * Mirrors the data hub's list of reports as a tree of report nodes and turns user commands into
 * hub calls. Add, remove and move commands call into Hub, and the tree is changed by hub event
 * handlers rather than by the commands themselves. After a change, UpdateConfigurationSelection
 * pushes the current selection (index, ids, names, positions) into the shared
 * ReportConfigurationViewModel. InitializeUncommonSettings is where the handlers are subscribed,
 * so the section ignores hub events until it has run, and DisposeExecute unsubscribes them. A
 * warning-text list is shared by the removal check and the empty-list check and is shown through
 * ShowWarningMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.XmlEditor;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.MatrixTransform.EditorControl.Models;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class ReportSectionViewModel : SectionViewModelBase, IHasConfiguration
    {
        /// <summary>
        /// When false, HubOnReportAdded selects the newly added report; AddReport&lt;T&gt; clears
        /// it only around its own hub call, so reports added any other way are not auto-selected.
        /// </summary>
        private bool _suppressSelectAddedReport;
        /// <summary>
        /// Set while SelectLastReport changes IsSelected flags, so the SelectedReport setter only
        /// stores the value instead of refreshing the configuration on every intermediate change.
        /// </summary>
        private bool _suppressSelectionChanged;

        private readonly ReportConfigurationViewModel _configuration;

        /// <summary>
        /// Holds a single root node; RootReport is this element, and the positions in its Children
        /// are meant to match the hub's report z-indices.
        /// </summary>
        public IEnumerable<IReportNodeCollection> Reports { get; } = new List<IReportNodeCollection>
        {
            new ReportNodeCollectionViewModel("Report")
        };

        /// <summary>
        /// -1 means no report is selected; otherwise it is a position in RootReport.Children.
        /// </summary>
        private int _selectedReportIndex = -1;
        private ITreeNode _selectedReport;
        private bool _showWarningMessage;

        /// <summary>
        /// Filled by IsSelectedItemRemovable or IsPopulated; each clears it first, so it holds the
        /// text of whichever check ran last.
        /// </summary>
        private readonly List<System.Windows.Documents.Run> _warningMessage = new List<System.Windows.Documents.Run>();
        private List<ReportElementConfigurationViewModel> _reportTypes;
        private ReportElementConfigurationViewModel _reportElementConfiguration;
        private bool _isReadOnly;
        

        public ReportSectionViewModel(IDependencyContainer container)
            : base(container)
        {
            _configuration = new ReportConfigurationViewModel(Container);
            // Starts true so that reports loaded from the hub or added outside AddReport<T> do not
            // take the selection.
            _suppressSelectAddedReport = true;

            // ReSharper disable PossibleNullReferenceException
            AddReportCommand = new RelayCommand(AddReport, () => (EnhancedSecurity.CanPerformOperation(Operations.EditReport)));
            RemoveReportCommand = new RelayCommand(RemoveReport, RemoveReportCanExecute);
            SelectionChangedCommand = new RelayCommand(UpdateConfigurationSelection);
            // Top and Up share CanMoveReportUp, and Down and Bottom share CanMoveReportDown; the
            // hub does the move and HubOnReportMoved reorders the tree.
            MoveReportTopCommand = new RelayCommand(() => Hub.MoveReport(_selectedReportIndex, ListItemMoveDirection.Top), () => CanMoveReportUp);
            MoveReportUpCommand = new RelayCommand(() => Hub.MoveReport(_selectedReportIndex, ListItemMoveDirection.Up), () => CanMoveReportUp);
            MoveReportDownCommand = new RelayCommand(() => Hub.MoveReport(_selectedReportIndex, ListItemMoveDirection.Down), () => CanMoveReportDown);
            MoveReportBottomCommand = new RelayCommand(() => Hub.MoveReport(_selectedReportIndex, ListItemMoveDirection.Bottom), () => CanMoveReportDown);
            // ReSharper restore PossibleNullReferenceException
        }

        private IReportNodeCollection RootReport => Reports.First();

        public ConfigurationViewModelBase Configuration => _configuration;

        private int SelectedReportIndex
        {
            get => _selectedReportIndex;

            set
            {
                // Changing the index re-evaluates the commands that depend on it and hides any
                // warning, since that warning concerned the previous state.
                _selectedReportIndex = value;
                RemoveReportCommand.RaiseCanExecuteChanged();
                MoveReportDownCommand.RaiseCanExecuteChanged();
                MoveReportUpCommand.RaiseCanExecuteChanged();
                ShowWarningMessage = false;
            }
        }

        public ITreeNode SelectedReport
        {
            get => _selectedReport;
            set
            {
                _selectedReport = value;
                // While suppressed, the node is stored but the title, configuration refresh and
                // change notification are skipped.
                if (_suppressSelectionChanged)
                {
                    return;
                }
                if (_selectedReport != null)
                {
                    Configuration.SpecifiedTitle = _selectedReport.Name;
                }
                UpdateConfigurationSelection();
                RaisePropertyChanged();
            }
        }

        public bool ShowWarningMessage
        {
            get => _showWarningMessage;
            set
            {
                _showWarningMessage = value;
                RaisePropertyChanged();
                // Both the visibility and the message content are announced, because the run list
                // is usually refilled just before this setter is called.
                WarningMessageVisibilityChanged?.Invoke(this, EventArgs.Empty);
                RaisePropertyChanged(nameof(WarningMessage));
            }
        }

        public event EventHandler WarningMessageVisibilityChanged;

        public IEnumerable<System.Windows.Documents.Run> WarningMessage => _warningMessage;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand AddReportCommand { get; }
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand RemoveReportCommand { get; }
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand SelectionChangedCommand { get; }
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand MoveReportTopCommand { get; }
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand MoveReportUpCommand { get; }
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand MoveReportDownCommand { get; }
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand MoveReportBottomCommand { get; }

        public IEnumerable<ReportElementConfigurationViewModel> ReportTypes => _reportTypes;

        public ReportElementConfigurationViewModel ReportElementConfiguration
        {
            get => _reportElementConfiguration;
            set
            {
                _reportElementConfiguration = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Evaluated on every read, so it follows the current permissions.
        /// </summary>
        public bool CanAddRemoveReports => EnhancedSecurity.CanPerformOperation(Operations.EditReport);

        public bool IsReadOnly
        {
            get => _isReadOnly;
            private set
            {
                if (_isReadOnly == value) { return; }
                _isReadOnly = value;
                RaisePropertyChanged();
            }
        }

        public override void InitializeUncommonSettings()
        {
            // Unsubscribing first keeps repeated initialization from attaching each handler twice.
            UnregisterEvents();
            // With invalid XML the section is hidden and left unsubscribed, so no hub events reach
            // it until a later initialization with valid XML.
            IsHidden = Hub.IsXmlValid == false;
            if (IsHidden) { return; }
            InitReportTypes();
            UpdateReportsFromDataHub();
            RegisterEvents();
        }

        public override void SetIsReadOnly(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            _configuration.SetIsReadOnly(isReadOnly);
        }

        private void RegisterEvents()
        {
            Hub.ReportAdded += HubOnReportAdded;
            Hub.ReportRemoved += HubOnReportRemoved;
            Hub.ReportMoved += HubOnReportMoved;
            Hub.ReportIdUpdated += HubOnReportIdUpdated;
            Hub.ReportTitleUpdated += HubOnReportTitleUpdated;
            Hub.ConfigXmlReloaded += HubOnConfigXmlReloaded;
            Hub.TransformAdded += HubOnTransformsUpdated;
            Hub.TransformRemoved += HubOnTransformsUpdated;
        }

        private void UnregisterEvents()
        {
            Hub.ReportAdded -= HubOnReportAdded;
            Hub.ReportRemoved -= HubOnReportRemoved;
            Hub.ReportMoved -= HubOnReportMoved;
            Hub.ReportIdUpdated -= HubOnReportIdUpdated;
            Hub.ReportTitleUpdated -= HubOnReportTitleUpdated;
            Hub.ConfigXmlReloaded -= HubOnConfigXmlReloaded;
            Hub.TransformAdded -= HubOnTransformsUpdated;
            Hub.TransformRemoved -= HubOnTransformsUpdated;
        }

        private bool RemoveReportCanExecute()
        {
            // Any selected index enables the command; whether the report may really be removed is
            // decided inside RemoveReport.
            return _selectedReportIndex > -1;
        }

        private void HubOnTransformsUpdated(object sender, EventArgs e)
        {
            // The offered report types depend on the matrix kinds in the hub, so transform changes
            // rebuild the list.
            InitReportTypes();
        }

        private void HubOnReportAdded(object sender, ItemAddedEventArgs<ReportItemBase> e)
        {
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditReport);

            // The node is appended at the end, which keeps child positions aligned with hub
            // z-indices only if the hub adds new reports at the end of its list.
            var node = InitReport(e.AddedItem);
            RootReport.Children.Add(node);
            if (_suppressSelectAddedReport == false)
            {
                SelectLastReport();
            }

            // A non-empty tree hides the warning; IsPopulated also clears the warning text.
            ShowWarningMessage = !IsPopulated();
        }

        private void HubOnReportRemoved(object sender, ItemRemovedEventArgs e)
        {
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditReport);

            // An out-of-range z-index leaves the tree and selection untouched, but the emptiness
            // warning is still refreshed.
            if (e.ZIndex > -1 && e.ZIndex < RootReport.Children.Count)
            {
                RootReport.Children.RemoveAt(e.ZIndex);
                // The selection is recomputed from the remaining nodes' IsSelected flags; for
                // example, with A, B, C, D and D selected, removing C leaves D at position 2, so
                // SelectedReportIndex becomes 2.
                UpdateConfigurationSelection();
                var positions = _configuration.SelectedIndexes;
                if (positions == null || positions.Count() < 1)
                {
                    // With nothing left selected, the root becomes the selected node, which runs
                    // UpdateConfigurationSelection again, and the index is reset to -1.
                    SelectedReport = RootReport;
                    SelectedReportIndex = -1;
                }
                else
                {
                    SelectedReportIndex = positions.First();
                }
            }
            ShowWarningMessage = !IsPopulated();
        }

        private void SelectLastReport()
        {
            _suppressSelectionChanged = true;
            // Only the last child is flagged; with 4 children only index 3 gets IsSelected true,
            // followed by a single configuration refresh.
            for (var i = 0; i < RootReport.Children.Count; i++)
            {
                RootReport.Children[i].IsSelected = i == RootReport.Children.Count - 1;
            }
            UpdateConfigurationSelection();
            _suppressSelectionChanged = false;
        }

        private void HubOnReportMoved(object sender, ItemMovedEventArgs e)
        {
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditReport);

            // Resetting to -1 first and then setting the new position raises the command checks
            // twice, and the selection follows the moved report: a move from 1 to 3 leaves
            // SelectedReportIndex at 3.
            SelectedReportIndex = -1;
            RootReport.Children.Move(e.OldZIndex, e.NewZIndex);
            SelectedReportIndex = e.NewZIndex;
        }

        private void HubOnReportIdUpdated(object sender, StringItemValueChangedEventArgs e)
        {
            // The z-index is used directly as a child position, and children that are not
            // IReportNode are skipped by the cast.
            var node = RootReport.Children[e.ZIndex] as IReportNode;
            if (node != null)
            {
                node.Id = e.NewValue;
            }
        }

        private void HubOnReportTitleUpdated(object sender, StringItemValueChangedEventArgs e)
        {
            var node = RootReport.Children[e.ZIndex] as IReportNode;
            if (node != null)
            {
                node.Title = e.NewValue;
            }
        }

        private void HubOnConfigXmlReloaded(object sender, EventArgs eventArgs)
        {
            // The tree rebuild is marshalled to the UI thread in case the reload is raised
            // elsewhere, while the report-type list is rebuilt at once on the calling thread.
            DispatcherHelper.CheckBeginInvokeOnUI(UpdateDisplayedReports);
            InitReportTypes();
        }

        protected override void Activate()
        {
            // The section's active state is only forwarded to the configuration view model.
            _configuration.IsActive = true;
        }

        protected override void Deactivate()
        {
            _configuration.IsActive = false;
        }

        protected override void DisposeExecute()
        {
            UnregisterEvents();
        }

        private void AddReport()
        {
            // Adds whichever report type is currently chosen; with none chosen, nothing happens.
            ReportElementConfiguration?.Add();
        }
        private void AddReport<T> () where T : ReportItemBase, new()
        {
            // The flag is cleared only during the hub call, so HubOnReportAdded selects the new
            // report when the hub raises ReportAdded inside that call.
            _suppressSelectAddedReport = false;
            Hub.AddReport<T>();
            _suppressSelectAddedReport = true;
        }

        private void RemoveReport()
        {
            // Removal is refused when the hub reports a dependent evaluation, validation or advice
            // table, and the warning text then names that table.
            if (IsSelectedItemRemovable())
            {
                Hub.RemoveReport(_selectedReportIndex);
                // After the hub call, the configuration's table index is set to the removed
                // report's position.
                _configuration.SelectedTableIndex = _selectedReportIndex;
            }
            else
            {
                ShowWarningMessage = true;
            }
        }

        private void UpdateConfigurationSelection()
        {
            // All flagged children go into SelectedIndexes, while SelectedReportIndex follows the
            // single SelectedReport.
            var selectedList = RootReport.Children.Where(x => x.IsSelected).ToList();

            var selectedReportNode = SelectedReport as IReportNode;
            var name = SelectedReport?.Name;

            // The index is found by matching Id among the IReportNode children, not by reference,
            // so the root node, which is not matched by type, does not count.
            SelectedReportIndex = RootReport.Children.OfType<IReportNode>().GetIndexOf(m => m?.Id == selectedReportNode?.Id);
            _configuration.IsSelectedParentNode = RootReport.IsSelected;
            _configuration.SelectedIndexes = selectedList?.Select(x => RootReport.Children.IndexOf(x)).ToArray();
            _configuration.SelectedItemName = selectedReportNode?.Id;
            _configuration.SelectedReportTypeName = name;
            // For the selected report, this is its position among the children that share its
            // Name, that is, its report type; with no selection it is -1.
            _configuration.SelectedReportIndexOfGroup = _selectedReportIndex > -1
                ? RootReport.Children.Where(r => r.Name == name)
                    .ToList()
                    .GetIndexOf(r => r == SelectedReport)
                : -1;
            _configuration.SelectedTableIndex = _selectedReportIndex;
        }

        private void UpdateReportsFromDataHub()
        {
            // A full rebuild in hub order makes child positions equal hub indices; a null Reports
            // leaves the tree empty and the warning shown.
            RootReport.Children.Clear();

            if (Hub.Reports != null)
            {
                foreach (var report in Hub.Reports)
                {
                    var node = InitReport(report);
                    RootReport.Children.Add(node);
                }
            }
            ShowWarningMessage = !IsPopulated();
        }

        private IReportNode InitReport(ReportItemBase reportItem)
        {
            var id = reportItem.Id;
            var title = reportItem.Title;
            // This name is what UpdateConfigurationSelection uses as the report type name and for
            // grouping reports of the same type.
            var name = ReportElementNameProvider.GetName(reportItem);
            return new ReportNodeViewModel(id, name, title);
        }

        private void InitReportTypes()
        {
            // Plot-type entries depend on which matrix kinds the hub has; entries passed false as
            // the third argument reflect conditions fixed here, such as security settings or a
            // constant false.
            var atLeastOneEndpointMatrix = Hub.HasEndpointLikeMatrices;
            var atLeastOneXYMatrix = Hub.HasXYMatrices;
            _reportTypes = new List<ReportElementConfigurationViewModel>
            {
                new ReportElementConfigurationViewModel("Evaluations Table", AddReport<EvaluationsTableReport>),
                new ReportElementConfigurationViewModel("Validations Table", AddReport<ValidationsTableReport>),
                new ReportElementConfigurationViewModel("Advice Table", AddReport<AdviceTableReport>),
                new ReportElementConfigurationViewModel("Curve Overlay", AddReport<CurveOverlayReport>),
                new ReportElementConfigurationViewModel("Layout", AddReport<LayoutReport>),
                new ReportElementConfigurationViewModel("Sample Table", AddReport<SampleTableReport>),
                new ReportElementConfigurationViewModel("Sample Table (Custom Columns)", AddReport<SampleTableCustomColumnsReport>),
                new ReportElementConfigurationViewModel("Matrix Table", AddReport<MatrixTableReport>),
                new ReportElementConfigurationViewModel("Measurement Meta Data", AddReport<MeasurementMetaDataReport>),
                new ReportElementConfigurationViewModel("Notes", AddReport<NotesReport>),
                new ReportElementConfigurationViewModel("Text", AddReport<TextReport>),
                new ReportElementConfigurationViewModel("Transforms Configuration", AddReport<TransformsConfigurationReport>),
                new ReportElementConfigurationViewModel("Scatter Plot XY", AddReport<ScatterPlotXYReport>, atLeastOneEndpointMatrix),
                new ReportElementConfigurationViewModel("Matrix View", AddReport<MatrixViewReport>, atLeastOneEndpointMatrix || atLeastOneXYMatrix),
                new ReportElementConfigurationViewModel("Histogram", AddReport<HistogramReport>, atLeastOneEndpointMatrix),
                new ReportElementConfigurationViewModel("XY Plot", AddReport<XYPlotReport>, atLeastOneXYMatrix),
                new ReportElementConfigurationViewModel("Import Certification", AddReport<ImportCertificationReport>, EnhancedSecurity.IsEnabled),
                new ReportElementConfigurationViewModel("Electronic Signature(s)",
                    AddReport<ElectronicSignatureReport>,
                    EnhancedSecurity.IsEnabled && EnhancedSecurity.UseElectronicSignatures),
                new ReportElementConfigurationViewModel("Transform Content", AddReport<TransformContentReport>, false),
                new ReportElementConfigurationViewModel("Script", AddReport<ScriptReport>, EnhancedSecurity.CanPerformOperation(Operations.CreateEditScripts)),
                new ReportElementConfigurationViewModel("QC Results", AddReport<QCResultsReport>, false)
            };
            // Only entries whose ShouldEnlist is true are kept, sorted by Id, and the property is
            // re-announced so that bound lists refresh; ReportElementConfiguration is not reset.
            _reportTypes = _reportTypes.Where(x => x.ShouldEnlist).OrderBy(i => i.Id).ToList();
            RaisePropertyChanged(nameof(ReportTypes));
        }

        private bool IsSelectedItemRemovable()
        {
            // The hub is asked for an item that depends on the report at the selected index; the
            // checks stop at the first matching table kind.
            var reportDependent = Hub.GetReportDependentItem(_selectedReportIndex);
            _warningMessage.Clear();

            if (reportDependent is EvaluationTable evaluationTable)
            {
                _warningMessage.AddRange(NotificationMessageTextFormatter.GenerateWarningReportOnEvaluationTableRemove(evaluationTable.Id));
                return false;
            }

            if (reportDependent is ValidationTable validationTable)
            {
                _warningMessage.AddRange(NotificationMessageTextFormatter.GenerateWarningReportOnValidationTableRemove(validationTable.Id));
                return false;
            }

            if (reportDependent is AdviceTable adivceTable)
            {
                _warningMessage.AddRange(NotificationMessageTextFormatter.GenerateWarningReportOnAdviceTableRemove(adivceTable.Id));
                return false;
            }

            return true;
        }

        private bool IsPopulated()
        {
            // Clearing here also drops any removal warning text, so callers that set
            // ShowWarningMessage from this result show only the empty-list message.
            _warningMessage.Clear();

            if (RootReport.Children.Count == 0)
            {
                _warningMessage.AddRange(NotificationMessageTextFormatter.GenerateWarningReportsOnNull());
                return false;
            }

            return true;
        }

        private bool CanMoveReportUp
        {
            get
            {
                // Index 0 cannot move up and -1 means no selection; moves are also disabled in
                // multiple edit mode.
                if (_selectedReportIndex <= 0)
                {
                    return false;
                }
                return !_configuration.IsMultipleEditMode;
            }
        }

        private bool CanMoveReportDown
        {
            get
            {
                // With 5 children, indices 0 to 3 can move down, while 4 and -1 cannot.
                if (_selectedReportIndex <= -1 || _selectedReportIndex >= RootReport.Children.Count - 1)
                {
                    return false;
                }
                return !_configuration.IsMultipleEditMode;
            }
        }

        /// <summary>
        /// Reloads the reports from DataHub and keeps the selected index where it still exists.
        /// </summary>
        private void UpdateDisplayedReports()
        {
            // The index is captured before the rebuild and re-applied only when it still fits the
            // new list, which re-runs the setter's command and warning refresh; node IsSelected
            // flags are not restored.
            var selectedIndex = SelectedReportIndex;
            UpdateReportsFromDataHub();
            if (selectedIndex > -1 && selectedIndex < RootReport.Children.Count)
            {
                _suppressSelectAddedReport = false;
                SelectedReportIndex = selectedIndex;
                _suppressSelectAddedReport = true;
            }
        }
    }
}
