/*
 * Binds one transform-parameter table (a name column and a data column) to a series table editor,
 * keeps it in step with the data hub and with a CSV value stored at an XPath, and lets the user
 * limit the visible rows to one plate. Data read from the hub lands in _transformParamData and
 * reaches the editor through a delayed refresh, where FilterPlates restarts desiredIndexQueue and
 * CurrentExecutor runs on its Elapsed event. User edits go back through OnDataChanged to the hub
 * and the XPath value. Flags are raised around each of these writes so that the hub events they
 * cause are not handled as outside changes. CurrentExecutor does nothing until the section is
 * activated.
 */
using NormeRex;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Series;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;

namespace ImportWizard
{
    /// <summary>
    /// Serves as the editor, model provider, config section and error reporter for a single
    /// ParamTableDetails header, which GetParameters returns on its own.
    /// </summary>
    internal class ParamTableViewModel : TransformEditorBase, IModelProvider<TransformParameterSection>, IConfigSection, ITransformParameterSection, IDataErrorReporter
    {
        protected readonly ParamTableDetails ParameterDetails;
        /// <summary>
        /// Raised while this class writes parameter data to the hub, so
        /// TransformParameterDataChanged does not repopulate the table from its own write.
        /// </summary>
        private bool _ignoreTransformParameterData;
        /// <summary>
        /// Raised while the table is written into the XPath value, so
        /// XmlSourceUpdateRequiredHandler does not react to that write.
        /// </summary>
        private bool _writingStorageArePresetValues;
        private bool _resizeReason;
        /// <summary>
        /// Last record read from the hub; CurrentExecutor leaves the editor unchanged while it is
        /// null.
        /// </summary>
        private TableDataRecord _transformParamData;
        private bool _hasMultiplePlates = false;
        /// <summary>
        /// Raised while CurrentExecutor fills the editor, so OnDataChanged ignores the DataChanged
        /// events that filling raises.
        /// </summary>
        private bool _settingFirstCell;
        private bool _clipboardCanCut;
        private bool _clipboardCanCopy;
        /// <summary>
        /// Position in _plates, not a container index; CurrentPlateObjectIndex maps it to one.
        /// </summary>
        private int _selectedPlateIndex;
        /// <summary>
        /// The "All" entry; its index of -1 makes ResolveTableIndexAndCount show every row.
        /// </summary>
        private readonly IndexedItem _allPlates = new IndexedItem(-1, "All " + ContainerNamingHelper.GetContainerName(false, false) + "s");   
        private ObservableCollection<IndexedItem> _plates;
        private bool _hasDataErrors;
        private string _dataErrorMessage;
        /// <summary>
        /// FilterPlates passes its focus flag to Restart, and CurrentExecutor receives that flag as
        /// its argument when Elapsed fires.
        /// </summary>
        private readonly DelayOperationEngine desiredIndexQueue = new DelayOperationEngine(60);
        private readonly string description;
        private SampleSchema sampleSchema;
        protected readonly SeriesTableEditor SeriesEditor = new SeriesTableEditor();

        /// <summary>
        /// Copies the header's titles, types and formatting into the editor and hooks the editor,
        /// delay engine and hub events; the left column starts as Manual until
        /// ApplyLeftColumnChanges sees the real names.
        /// </summary>
        public ParamTableViewModel(NormeRex.PlugIns.IDependencyContainer plugInContainer, TransformParameterSection paramDetails) : base(plugInContainer, paramDetails)
        {
            Model = paramDetails;
            ParameterDetails = paramDetails.Details;
            description = ParameterDetails.Description;

            TableEditor.LeftColumnTitle = ParameterDetails.NameTitle;
            TableEditor.RightColumnTitle = ParameterDetails.DataTitle;
            TableEditor.RightColumnType = ParameterDetails.GetRightColumnType();
            TableEditor.EnableRepeat = ParameterDetails.GetEnableRepeat();
            TableEditor.LeftColumnData = ParameterDetails.BuildLeftColumnData();
            TableEditor.LeftColumnType = LeftColumnType.Manual;
            TableEditor.SeriesOptions = ParameterDetails.GetSeriesOptions();
            TableEditor.NumberFormatting = ParameterDetails.GetNumberFormatting();
            TableEditor.NumberFormattingPrecision = ParameterDetails.GetNumberFormattingPrecision();
            TableEditor.AutoResolveSequence = ParameterDetails.AutoResolveSequence;
            TableEditor.TipTextBlockText = ParameterDetails.TipBoxText;
            // A null ShowTipBox hides the tip box.
            TableEditor.IncludeTipTextBlock = ParameterDetails.ShowTipBox ?? false;
            // Caches the editor's clipboard state so CanCut and CanCopy can answer without asking
            // the editor.
            TableEditor.ClipboardCanCutChanged += (_, canCut) => {
                _clipboardCanCut = canCut;
                ClipboardCutCommand.RaiseCanExecuteChanged();
            };
            TableEditor.ClipboardCanCopyChanged += (_, canCopy) => {
                _clipboardCanCopy = canCopy;
                ClipboardCopyCommand.RaiseCanExecuteChanged();
            };
            TableEditor.SelectionChanged += OnSelectionChanged;
            TableEditor.NumRowsChanged += OnNumRowsChanged;
            TableEditor.Loaded += OnLoaded;

            desiredIndexQueue.Elapsed += CurrentExecutor;

            DataHub.SampleIdsUpdated += DataHub_SampleIdsUpdated;
        }

        public TransformParameterSection Model { get; }
        public SeriesTableEditor TableEditor => SeriesEditor;

        public bool HasMultiplePlates
        {
            get => _hasMultiplePlates;
            set
            {
                _hasMultiplePlates = value;
                RaisePropertyChanged(() => HasMultiplePlates);
            }
        }

        public int SelectedPlateIndex
        {
            get => _selectedPlateIndex;
            // Setting the index also schedules a table refresh for the newly chosen plate.
            set
            {
                _selectedPlateIndex = value;
                FilterPlates();
                RaisePropertyChanged(() => SelectedPlateIndex);
            }
        }

        public IEnumerable<IndexedItem> Plates
        {
            get { return _plates; }
        }

        public bool UsePlexContainers => DataHub.Measurements.UsePlexContainers;

        /// <summary>
        /// Derived classes return true to keep their own left column data; ApplyLeftColumnChanges
        /// then sets only the colors.
        /// </summary>
        protected virtual bool CustomLeftColumnData => false;
        
        public bool HasDataErrors
        {
            get => _hasDataErrors;
            // Also notifies IsDescriptionAvailable, because that value depends on this one.
            protected set
            {
                if (_hasDataErrors != value)
                {                    
                    _hasDataErrors = value;
                    RaisePropertyChanged(() => HasDataErrors);
                    RaisePropertyChanged(() => IsDescriptionAvailable);
                }
            }
        }

        public string DataErrorMessage
        {
            get => _dataErrorMessage;
            protected set
            {
                if (_dataErrorMessage != value)
                {
                    _dataErrorMessage = value;
                    RaisePropertyChanged(() => DataErrorMessage);
                }
            }
        }

        public string Description => description;

        public bool IsDescriptionAvailable => !HasDataErrors && !string.IsNullOrEmpty(Description);

        private SampleSchema SampleSchema
        {
            get => sampleSchema;
            set => sampleSchema = value;
        }

        private void OnNumRowsChanged(object sender, EventArgs e)
        {
            EnableFlashing();
        }

        protected virtual void EnableFlashing()
        {
            CanFlash = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            FilterPlates();
        }

        /// <summary>
        /// A null flag counts as true in CurrentExecutor, so only an explicit false keeps focus
        /// away from the first cell.
        /// </summary>
        private void FilterPlates(bool? focusFirstCell = null)
        {
            desiredIndexQueue.Restart(focusFirstCell);
        }

        /// <summary>
        /// Re-reads the record from the hub, then pushes row count, data, left column and the
        /// visible window to the editor on its dispatcher thread; the row count is set before the
        /// data so the editor has room for it.
        /// </summary>
        private void CurrentExecutor(object obj)
        {
            if (!IsActivated)
                return;

            var focusFirstCell = (bool?)obj;

            ExecuteOnUiThread(() =>
            {
                RenegotiateTransformParamData();
                if (_transformParamData != null)
                {
                    // Guards the assignments below so they are not written back to the hub as user
                    // edits.
                    _settingFirstCell = true;
                    TableEditor.NumRows = _transformParamData.NumRows;
                    TableEditor.RightColumnData = _transformParamData.Data;
                    ApplyLeftColumnChanges();
                    int valueStartIndex, replicateCount;
                    ResolveTableIndexAndCount(CurrentPlateObjectIndex, out valueStartIndex, out replicateCount);
                    TableEditor.VisibleStartIndex = valueStartIndex;
                    TableEditor.VisibleRange = replicateCount;
                    _settingFirstCell = false;
                }

                if (focusFirstCell.GetValueOrDefault(true))
                {
                    TableEditor.FocusFirstCell();
                }
            });
        }

        /// <summary>
        /// Names that split into more than one part at commas make the column Special. For example
        /// "A,B" gives 2 parts and Special, while "A" gives 1 part and Manual.
        /// </summary>
        private void ApplyLeftColumnChanges()
        {
            TableEditor.LeftColumnColors = _transformParamData.LayoutAssociatedColor;

            if (!CustomLeftColumnData)
            {
                TableEditor.LeftColumnType = _transformParamData.LayoutAssociatedName.Split(',').Length > 1 ? LeftColumnType.Special : LeftColumnType.Manual;
                TableEditor.LeftColumnData = _transformParamData.LayoutAssociatedName;
            }
        }

        /// <summary>
        /// Returns -1 when the selection is out of range or the "All" entry is selected. Otherwise
        /// it returns the container index stored in the entry, which stays correct after "All" is
        /// removed from the list.
        /// </summary>
        private int CurrentPlateObjectIndex
        {
            get
            {
                if (_selectedPlateIndex <= -1 || _selectedPlateIndex >= _plates.Count)
                    return -1;

                return _plates[_selectedPlateIndex].Index;
            }
        }

        /// <summary>
        /// The start is the sum of the entry counts of all earlier groups. For example, with counts
        /// 8, 8 and 4, group 2 starts at 16 and shows 4 rows. Group -1 shows all rows and returns 0
        /// and 0.
        /// </summary>
        private void ResolveTableIndexAndCount(int replicateGroup, out int groupStartLogicalIndex, out int groupEntryCount)
        {
            groupStartLogicalIndex = 0;
            groupEntryCount = 0;

            if (replicateGroup == -1)
            {
                TableEditor.ShouldDisplayAllRows = true;
                return;
            }

            TableEditor.ShouldDisplayAllRows = false;
            for (int i = 0; i < replicateGroup; i++)
            {
                groupStartLogicalIndex += GroupEntryCount(i);
            }

            groupEntryCount = GroupEntryCount(replicateGroup);
        }

        private int GroupEntryCount(int replicateGroup)
        {
            return Layout.Count(ParameterDetails, replicateGroup);
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            HandleCanFlash();
        }        

        /// <summary>
        /// Does nothing when the editor is null.
        /// </summary>
        public void AcceptTableChanges()
        {
            TableEditor?.AcceptChanges();
        }

        protected override bool CanCut()
        {
            return _clipboardCanCut;
        }

        /// <summary>
        /// The clipboard content has changed, so whether paste is possible is checked again.
        /// </summary>
        protected override void Cut()
        {
            TableEditor.ExecuteClipboardCut();
            ClipboardPasteCommand.RaiseCanExecuteChanged();
        }

        protected override bool CanCopy()
        {
            return _clipboardCanCopy;
        }

        protected override void Copy()
        {
            TableEditor.ExecuteClipboardCopy();
            ClipboardPasteCommand.RaiseCanExecuteChanged();
        }

        protected override bool CanPaste()
        {
            // Paste is offered only while the system clipboard holds text.
            return Clipboard.ContainsText();
        }

        protected override void Paste()
        {
            TableEditor.ExecuteClipboardPaste();
        }

        private void RenegotiateTransformParamData()
        {
            _transformParamData = DataHub.GetTransformParameterDataByHeader(ParameterDetails);
        }

        protected override bool ComputeReadOnly()
        {
            // The table is read-only when the base rules say so or the header itself is marked
            // read-only.
            return base.ComputeReadOnly() || ParameterDetails.IsReadOnly;
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously, so the action has finished when this method
        /// returns on either path.
        /// </summary>
        private void ExecuteOnUiThread(Action action)
        {
            if (Thread.CurrentThread != TableEditor.Dispatcher.Thread)
            {
                TableEditor.Dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// The three handlers are removed before they are added, so activating again does not
        /// attach them twice. After that the plate labels are rebuilt, the table is filled from the
        /// hub, edits are connected, and the table is written into the XPath value.
        /// </summary>
        protected override void OnActivated()
        {
            DataHub.XmlSourceUpdateRequired -= XmlSourceUpdateRequiredHandler;
            DataHub.TransformParameterDataChanged -= TransformParameterDataChanged;
            DataHub.Layout.PlateDataContainerChanged -= PlateDataContainerChanged;
            base.OnActivated();

            RefreshReadOnly();
            DataHub.TransformParameterDataChanged += TransformParameterDataChanged;
            DataHub.XmlSourceUpdateRequired += XmlSourceUpdateRequiredHandler;
            DataHub.Layout.PlateDataContainerChanged += PlateDataContainerChanged;
            DataHub.ContainerIDsChanged += DataHub_ContainerIDsChanged;
            ReloadRepeatingLabels();
            var data = DataHub.GetTransformParameterDataByHeader(ParameterDetails);
            RePopulateRunTableEditor(data);

            TableEditor.DataChanged -= OnDataChanged;
            TableEditor.DataChanged += OnDataChanged;

            // True means the hub's current data is written to the XML value rather than read from
            // it.
            UpdateTransformParameterDataByParserPath(true);
        }

        protected override void RefreshReadOnly()
        {
            base.RefreshReadOnly();
            TableEditor.IsReadOnly = IsReadOnly;
        }

        private void DataHub_ContainerIDsChanged(object sender, ContainerIDsChangedEventArgs e)
        {
            ReloadRepeatingLabels();
        }

        private void PlateDataContainerChanged(object sender, PlateAllChangeEventArgs e)
        {
            ReloadRepeatingLabels();
        }

        /// <summary>
        /// The schema is built before the plates, and LoadPlates ends by scheduling a refresh.
        /// </summary>
        private void ReloadRepeatingLabels()
        {
            LoadSampleSchema();
            LoadPlates(); 
        }

        private void LoadSampleSchema()
        {
            var dataContext = new SampleDataContext(Layout, Containers, Measurements);
            var schemaBuilder = new SampleSchemaBuilder(ParameterDetails);
            SampleSchema = schemaBuilder.Build(dataContext);
        }

        /// <summary>
        /// Rebuilds the list as "All" followed by one entry per container ID, so entry i+1 is
        /// container i. The old selection is kept if it is still in range, otherwise it becomes 0.
        /// For example, with 3 containers there are 4 entries and an old selection of 5 becomes 0.
        /// The field is set directly, so FilterPlates runs only once, at the end.
        /// </summary>
        private void LoadPlates()
        {
            var selectedIndex = _selectedPlateIndex;

            _plates = new ObservableCollection<IndexedItem>(new[] { _allPlates });

            var containerIds = DataHub.GetContainerIDs();
            for (int i = 0; i < containerIds.Length; i++)
            {
                _plates.Add(new IndexedItem(i, containerIds[i]));
            }
            HasMultiplePlates = GetHasMultiplePlates();

            _selectedPlateIndex = selectedIndex >= _plates.Count ? 0 : selectedIndex;
            RaisePropertyChanged(() => SelectedPlateIndex);
            RaisePropertyChanged("Plates");

            FilterPlates();
        }

        private bool GetHasMultiplePlates()
        {
            // The plate picker is shown only for layout-group tables with more than one container
            // whose sample type is not a calibrator or normalizer.
            return ParameterDetails.CountMeaning == LayoutRowCountMeaning.LayoutGroups &&
                   !IsCalibratorOrNormalizer && ContainerCount > 1;
        }

        private bool IsCalibratorOrNormalizer
        {
            get
            {
                // An unknown sample type counts as neither.
                SampleType checkType = Layout.GetSampleType(ParameterDetails.TypeId, false);
                if (checkType == null) return false;
                return checkType.IsCalibratorOrNormalizer();
            }
        }

        /// <summary>
        /// Writes started by this class or by another section are ignored. A VersionChanged reason
        /// pushes the table into the XML; any other reason reads the XML into the table.
        /// </summary>
        private void XmlSourceUpdateRequiredHandler(object sender, UpdateReason updateReason)
        {
            if (_writingStorageArePresetValues || AssaySectionViewModel.Initialized)
                return;

            UpdateTransformParameterDataByParserPath(updateReason == UpdateReason.VersionChanged);
        }

        /// <summary>
        /// IsEnabled is worked out before the early return: it is true with no hub, with a
        /// TransNum, or when validation does not reject the XPath. The sync itself runs only when
        /// validation returns true, which also means DataHub is not null in both branches.
        /// </summary>
        private void UpdateTransformParameterDataByParserPath(bool writeMyidToXml = false)
        {            
            IsEnabled = DataHub == null || ParameterDetails.TransNum.HasValue || IsMtaXPathValid();

            if ((DataHub?.ValidateMTAXPath(ParameterDetails.MtaXPath) ?? false) == false)
                return;

            if (writeMyidToXml)
            {
                string csvHeaders = CsvFormatter.ConvertToCsv(DataHub.GetTransformParameterDataByHeader(ParameterDetails).Data);
                // Both flags stay up only for the duration of UpdateMTAXPathValue, so the
                // resulting update events are skipped here and in other sections.
                _writingStorageArePresetValues = true;
                AssaySectionViewModel.Initialized = true;
                DataHub.UpdateMTAXPathValue(ParameterDetails.MtaXPath, csvHeaders, true);
                _writingStorageArePresetValues = false;
                AssaySectionViewModel.Initialized = false;
            }
            else if (DataHub.TryGetMtaxPathValue(ParameterDetails.MtaXPath, out string csvHeaders))
            {
                // The hub write raises TransformParameterDataChanged, which
                // _ignoreTransformParameterData suppresses; the refresh then runs without moving
                // focus.
                var stringData = CsvFormatter.ReadCsvToStrings(csvHeaders);
                _ignoreTransformParameterData = true;
                DataHub.WriteRunDetailsTransformParameterData(ParameterDetails, stringData, false);
                _ignoreTransformParameterData = false;

                FilterPlates(false);
            }
        }

        /// <summary>
        /// Above 1536 rows the "All" entry is removed, and at 1536 or fewer it is put back. The
        /// selection is shifted by one each time so it stays on the same container. For example,
        /// selection 3 becomes 2 on removal, and selection 0 ("All") becomes 0, the first
        /// container.
        /// </summary>
        private void RePopulateRunTableEditor(TableDataRecord transformData, bool resizeReason = false)
        {
            LoadSampleSchema();

            ExecuteOnUiThread(() =>
            {
                _transformParamData = transformData;
                _resizeReason = resizeReason;

                if (_transformParamData.NumRows > 1536 && _plates.Contains(_allPlates))
                {
                    int selectedIndex = _selectedPlateIndex;
                    _plates.Remove(_allPlates);
                    _selectedPlateIndex = selectedIndex > 0 ? selectedIndex - 1 : 0;
                }
                else if (_transformParamData.NumRows <= 1536 && !_plates.Contains(_allPlates))
                {
                    int selectedIndex = _selectedPlateIndex;
                    _plates.Insert(0, _allPlates);
                    _selectedPlateIndex = selectedIndex > -1 && selectedIndex < _plates.Count ? selectedIndex + 1 : 0;
                }

                RaisePropertyChanged(() => SelectedPlateIndex);
                // Re-reads from the hub, replacing the record passed in, before the refresh is
                // scheduled.
                RenegotiateTransformParamData();
            });

            FilterPlates();
        }

        /// <summary>
        /// Events for other headers are ignored, and so are events caused by this class's own
        /// writes.
        /// </summary>
        private void TransformParameterDataChanged(object sender, TransformParameterChangedEventArgs e)
        {
            if (e.Header != ParameterDetails)
                return;

            if (!_ignoreTransformParameterData)
                RePopulateRunTableEditor(e.Data, e.ResizeReason);
        }

        /// <summary>
        /// Ignores changes made while the editor is being filled programmatically; real edits are
        /// saved and then reported to listeners.
        /// </summary>
        private void OnDataChanged(object sender, EventArgs e)
        {
            if (_settingFirstCell)
                return;

            TableEditor_DataChanged();
            RaiseDataChanged(false);
        }

        /// <summary>
        /// Writes the edited right column to the hub and, escaped as CSV, to the XPath value. Both
        /// flags are raised so that neither change handler echoes these writes back into the table.
        /// </summary>
        private void TableEditor_DataChanged()
        {
            string[] rightColumnData = TableEditor.GetRightColumnData();
            if (DataHub != null)
            {
                _ignoreTransformParameterData = true;
                AssaySectionViewModel.Initialized = true;
                DataHub.WriteRunDetailsTransformParameterData(ParameterDetails, rightColumnData, false);
                string csvHeaders = CsvFormatter.EscapeAndConvertToCsv(rightColumnData);
                DataHub.UpdateMTAXPathValue(ParameterDetails.MtaXPath, csvHeaders, false);
                _ignoreTransformParameterData = false;
                AssaySectionViewModel.Initialized = false;
            }
        }

        /// <summary>
        /// Also schedules a table refresh and updates position flashing for the current selection.
        /// </summary>
        protected override void RefreshClipboardCommands()
        {
            base.RefreshClipboardCommands();
            FilterPlates();
            ClipboardCutCommand.RaiseCanExecuteChanged();
            ClipboardCopyCommand.RaiseCanExecuteChanged();
            ClipboardPasteCommand.RaiseCanExecuteChanged();
            HandleCanFlash();
        }

        /// <summary>
        /// Flashes the plate positions of the selected row's sample type and group. When a plate
        /// after the first is shown in the preview, the group is converted to its number within
        /// that container; a result below 1 clears the flashes instead.
        /// </summary>
        public override void FlashSelectedPositions()
        {
            if (!IsActivated) return;

            var sampleInfo = ResolveSampleInfo();

            int group = sampleInfo.Group;

            var plateIndex = PlateControlPreviewer?.SelectedContainerIndex ?? 0;

            if (HasMultiplePlates && plateIndex > 0 && group != 0)
            {
                group = DataHub.Layout.CurrentLayout.GetGroupIndexInContainer(plateIndex, sampleInfo);
                if (group < 1)
                {
                    PlateControlPreviewer?.ClearFlashedPositions();
                    return;
                }
            }

            PlateControlPreviewer?.FlashPositionsOfType(sampleInfo.TypeId, group, ParameterDetails.CountMeaning, TableEditor.AbsoluteSelectedReplicateRange);
        }

        /// <summary>
        /// The type ID comes from the first schema entry, or 1 if there is none. With no selected
        /// row the group is -1, and for a row past the end of the schema it is 0.
        /// </summary>
        private ISampleInfo ResolveSampleInfo()
        {
            int absoluteRow = TableEditor.AbsoluteSelectedRow;
            int typeId = SampleSchema?.FirstOrDefault()?.TypeId ?? 1;

            if (absoluteRow < 0)
            {
                return new SampleInfo(typeId, -1, null);
            }

            var sampleInfo = SampleSchema?.ElementAtOrDefault(absoluteRow);
            if (sampleInfo == null)
            {
                sampleInfo = new SampleInfo(typeId, 0, null);
            }

            return sampleInfo;
        }

        public IEnumerable<ITransformParameterHeader> GetParameters()
        {
            yield return ParameterDetails;
        }

        private void DataHub_SampleIdsUpdated(object sender, EventArgs e)
        {
            // Calls the refresh directly without the delay; the null argument lets it focus the
            // first cell.
            CurrentExecutor(null);
        }

        private bool IsMtaXPathValid()
        {
            // A null validation result counts as valid here, unlike the check in
            // UpdateTransformParameterDataByParserPath.
            return DataHub.ValidateMTAXPath(ParameterDetails.MtaXPath) ?? true;
        }
    }
}
