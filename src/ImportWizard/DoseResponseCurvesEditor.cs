/*
 * Edits the dose settings of 'Dose Response Curves' transforms stored in the data hub's MTA
 * config. On each XML source update request it reloads the config and works out which transforms
 * are targeted: one transform number, a list of numbers edited together, or every transform of
 * that class. It then decides what the view may show and fills either a per-position layout
 * control or a series table editor, depending on DoseBy. Edits in either editor restart a delay
 * engine, and its elapsed callback saves on the UI thread. Saving copies the edited settings to
 * the other targets, then writes the whole config back while _isSavingConfig makes incoming update
 * requests be ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.LayoutGrid;
using NormeRex.Desktop.LayoutGrid.Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.PropertyGrid;

namespace ImportWizard
{
    /// <summary>
    /// Error state reaches the view through IsErrorNotificationAvailable and
    /// ErrorNotificationDescription. Both are set by the availability and transform-lookup methods
    /// below.
    /// </summary>
    internal class DoseResponseCurvesEditor : TransformEditorBase, IDataErrorReporter
    {
        #region Fields

        /// <summary>
        /// The placeholder receives a 1-based transform number, the same numbering used by
        /// _transNum and _transNums.
        /// </summary>
        private const string MissingTransformFormat = "Transform 'Dose Response Curves' with index {0} is missing.";
        /// <summary>
        /// The placeholder receives the missing transform numbers joined by CsvFormatter with the
        /// current culture.
        /// </summary>
        private const string MissingTransformsFormat = "Transforms 'Dose Response Curves' with indices {0} are missing.";
        private const string TransformRequiredMessage = "At least one 'Dose Response Curves' transform required.";
        /// <summary>
        /// AreTransformsConsistent shows this message when the multi-target settings do not all
        /// compare Equal to the first one.
        /// </summary>
        private const string DivergentDosesMessage = "{Please use Properties editor to configure divergent doses}";
        /// <summary>
        /// ParamTableDetails.Parse reads these semicolon-separated key=value pairs.
        /// InitializeTableDetails appends a SampleTypes pair built from the current Type.
        /// </summary>
        private const string TableDetailsSettings = "DataType=Dose;AutoResolveSequence=true;NameTitle=Sample;NameBase=;DataTitle=Dose;RowCount=LayoutMaxReplicates;NameInline=sample;DataInline=dose";

        private MatrixTransformAnalysis _mtaConfig;
        private DoseResponseCurvesSettings _currentDrcTransformSettings;
        private DoseResponseCurvesSettings[] _multipleTargetEditingDrcTransformSettings;

        /// <summary>
        /// Debounces saving. Each editor change calls Restart, so a burst of edits produces a
        /// single OnSaveDelayElapsed once the delay passes without further changes.
        /// </summary>
        private readonly DelayOperationEngine _saveDelayEngine = new DelayOperationEngine(300.0);
        private readonly ParamLayoutControl _paramLayoutControl = new ParamLayoutControl();
        private readonly SeriesTableEditor _seriesTableEditor = new SeriesTableEditor();
        private ParamTableDetails _tableDetails;
        private Control _tableEditor;
        /// <summary>
        /// Holds the 1-based number of the single targeted transform. Zero or less means every
        /// 'Dose Response Curves' transform is offered for selection.
        /// </summary>
        private int _transNum;

        /// <summary>
        /// Lists the transforms edited together. When it is non-empty, the first number also
        /// becomes _transNum, so that transform is the one shown and edited.
        /// </summary>
        private int[] _transNums;
        /// <summary>
        /// Set as a side effect of GetDosesData. SaveLayoutControlData compares the layout
        /// control's contents against these values, so a layout save relies on GetDosesData having
        /// run for the current settings.
        /// </summary>
        private double[] _commonDoses;
        /// <summary>
        /// Refreshed in UpdateEditor. When true, NumContainers becomes 1 and flashing always uses
        /// container 0.
        /// </summary>
        private bool _isMultiplex;
        /// <summary>
        /// Holds the sample type ids parsed from the current settings' Type. These ids drive which
        /// positions can be edited or flashed and which sample type checkboxes start selected.
        /// </summary>
        private int[] _editableTypes;
        private bool _showSampleTypesSelector;
        private bool _isMultipleTargetEditing;
        /// <summary>
        /// Holds the zero-based positions, within the full transform list, of the transforms
        /// currently listed in _transformNames. HaveTransformsChanged compares against them.
        /// </summary>
        private int[] _transformIndexes = Array.Empty<int>();
        /// <summary>
        /// While true, the SelectedTransformIndex setter only stores the value, so rebuilding the
        /// name list does not reload settings or editors.
        /// </summary>
        private bool _isUpdatingTransforms;

        private readonly ObservableCollection<string> _transformNames = new ObservableCollection<string>();
        private string _errorNotificationDescription = TransformRequiredMessage;
        private string _sampleTypesSummary = "(All)";
        /// <summary>
        /// Set for the whole of SaveConfig so that OnXmlSourceUpdateRequired ignores requests
        /// raised by this editor's own save.
        /// </summary>
        private bool _isSavingConfig;
        /// <summary>
        /// Set while an editor is being filled from settings, so that OnEditorDataChanged does not
        /// schedule a save for data that was only loaded.
        /// </summary>
        private bool _isUpdatingEditor;

        private bool _isTableEditor;
        private List<CheckableItem> _checkableSampleTypes;
        private string _description;
        private int _doseBySelectedIndex;
        private int _selectedTransformIndex;
        private bool _isTransformSelectionAvailable;
        private bool _isErrorNotificationAvailable;
        private bool _isTableEditorAvailable;
        private bool _isSampleTypesSelectorAvailable;
        private bool _isDescriptionAvailable;

        #endregion

        /// <summary>
        /// Wiring happens in a fixed order: the editors first, then the section options and the
        /// DataHub subscription. The last call loads the config immediately instead of waiting for
        /// the first update request. The table details built here carry no SampleTypes, because no
        /// settings are loaded yet.
        /// </summary>
        public DoseResponseCurvesEditor(IDependencyContainer container, DoseResponseSection section)
            : base(container, section)
        {
            InitializeLayoutControl();
            InitializeSeriesEditor();
            this.Initialize(section);
            this.OnXmlSourceUpdateRequired(null, UpdateReason.DataChanged);
        }

        #region Properties

        private MatrixTransformAnalysis MtaConfig
        {
            get { return _mtaConfig; }
            set { _mtaConfig = value; }
        }

        private DoseResponseCurvesSettings CurrentDRCTransformSettings
        {
            get { return _currentDrcTransformSettings; }
            set { _currentDrcTransformSettings = value; }
        }

        private DoseResponseCurvesSettings[] MultipleTargetEditingDRCTransformSettings
        {
            get { return _multipleTargetEditingDrcTransformSettings; }
            set { _multipleTargetEditingDrcTransformSettings = value; }
        }

        public Control TableEditor
        {
            get { return _tableEditor; }
            private set
            {
                _tableEditor = value;
            }
        }

        /// <summary>
        /// In multiplex layouts a single container is reported. Otherwise the count comes from
        /// Containers, falling back to 1 when Containers is null.
        /// </summary>
        private int NumContainers
        {
            get
            {
                if (_isMultiplex)
                {
                    return 1;
                }
                return Containers?.NumContainers ?? 1;
            }
        }

        /// <summary>
        /// True shows the layout control and false shows the series editor. The TableEditor setter
        /// raises nothing itself, so the change notification is raised here.
        /// </summary>
        private bool IsTableEditor
        {
            get { return _isTableEditor; }
            set
            {
                _isTableEditor = value;
                TableEditor = value ? _paramLayoutControl : _seriesTableEditor;
                    RaisePropertyChanged(nameof(TableEditor));
                }
        }

        /// <summary>
        /// The setter materializes the sequence into a list. This lets the items be iterated for
        /// subscription and later found again for unsubscription.
        /// </summary>
        public IEnumerable<CheckableItem> CheckableSampleTypes
        {
            get { return _checkableSampleTypes; }
            private set
            {
                _checkableSampleTypes = value.ToList();
                    RaisePropertyChanged(nameof(CheckableSampleTypes));
                }
        }

        public IEnumerable<string> TransformNames
        {
            get { return _transformNames; }
        }

        public string Description
        {
            get { return _description; }
            private set { _description = value; }
        }

        /// <summary>
        /// The index is cast straight to DoseResponseCurvesSettingsDoseBy, so the view's list order
        /// must match the enum values. The change is saved at once rather than through the delay,
        /// and then the editor and sample types are rebuilt for the new mode.
        /// </summary>
        public int DoseBySelectedIndex
        {
            get { return _doseBySelectedIndex; }
            set
            {
                _doseBySelectedIndex = value;
                    RaisePropertyChanged(nameof(DoseBySelectedIndex));
                    CurrentDRCTransformSettings.DoseBy = (DoseResponseCurvesSettingsDoseBy)value;
                    SaveConfig();
                    UpdateEditor();
                    UpdateSampleTypes();
                }
        }

        /// <summary>
        /// This is a position within the 'Dose Response Curves' transforms only, not within all
        /// transforms. Outside a transform-list rebuild, setting it reloads the settings, the
        /// DoseBy selection, the editor and the sample types.
        /// </summary>
        public int SelectedTransformIndex
        {
            get { return _selectedTransformIndex; }
            set
            {
                _selectedTransformIndex = value;
                if (_isUpdatingTransforms)
                    return;

                CurrentDRCTransformSettings = GetSelectedTransformSettings();
                UpdateDoseBySelection();
                UpdateEditor();
                UpdateSampleTypes();
            }
        }

        public bool IsTransformSelectionAvailable
        {
            get { return _isTransformSelectionAvailable; }
            set
            {
                _isTransformSelectionAvailable = value;
                RaisePropertyChanged(nameof(IsTransformSelectionAvailable));
            }
        }

        public bool IsErrorNotificationAvailable
        {
            get { return _isErrorNotificationAvailable; }
            set
            {
                _isErrorNotificationAvailable = value;
                RaisePropertyChanged(nameof(IsErrorNotificationAvailable));
            }
        }

        public string ErrorNotificationDescription
        {
            get { return _errorNotificationDescription; }
            set
            {
                _errorNotificationDescription = value;
                RaisePropertyChanged(nameof(ErrorNotificationDescription));
            }
        }

        public bool IsTableEditorAvailable
        {
            get { return _isTableEditorAvailable; }
            set
            {
                _isTableEditorAvailable = value;
                RaisePropertyChanged(nameof(IsTableEditorAvailable));
            }
        }

        public bool IsSampleTypesSelectorAvailable
        {
            get { return _isSampleTypesSelectorAvailable; }
            private set
            {
                _isSampleTypesSelectorAvailable = value;
                RaisePropertyChanged(nameof(IsSampleTypesSelectorAvailable));
            }
        }

        public bool IsDescriptionAvailable
        {
            get { return _isDescriptionAvailable; }
            set
            {
                _isDescriptionAvailable = value;
                RaisePropertyChanged(nameof(IsDescriptionAvailable));
            }
        }

        public string SampleTypesSummary
        {
            get { return _sampleTypesSummary; }
            set
            {
                _sampleTypesSummary = value;
                RaisePropertyChanged(nameof(SampleTypesSummary));
            }
        }

        #endregion

        /// <summary>
        /// Removing the handler before adding it keeps repeated initialization from attaching
        /// OnEditorDataChanged twice.
        /// </summary>
        private void InitializeLayoutControl()
        {
            _paramLayoutControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            _paramLayoutControl.VerticalAlignment = VerticalAlignment.Stretch;
            _paramLayoutControl.Description = "Specify doses for each position:";

            _paramLayoutControl.DataChanged -= this.OnEditorDataChanged;
            _paramLayoutControl.DataChanged += this.OnEditorDataChanged;
        }

        /// <summary>
        /// The data and selection handlers use the same remove-then-add pattern. The Loaded and
        /// Unloaded hooks let the series editor fill itself and flash positions only once it is
        /// actually in the visual tree.
        /// </summary>
        private void InitializeSeriesEditor()
        {
            CanFlash = true;

            _seriesTableEditor.DataChanged -= this.OnEditorDataChanged;
            _seriesTableEditor.DataChanged += this.OnEditorDataChanged;
            _seriesTableEditor.SelectionChanged -= this.OnSeriesEditorSelectionChanged;
            _seriesTableEditor.SelectionChanged += this.OnSeriesEditorSelectionChanged;

            _seriesTableEditor.Loaded += this.OnSeriesEditorLoaded;
            _seriesTableEditor.Unloaded += this.OnSeriesEditorUnloaded;

            InitializeTableDetails();
        }

        /// <summary>
        /// For example, with a current Type of "1,3" the string parsed here ends in
        /// ";SampleTypes=1,3". With no settings loaded, the base string is used unchanged.
        /// </summary>
        private void InitializeTableDetails()
        {
            string settings = TableDetailsSettings;
            if (CurrentDRCTransformSettings != null)
            {
                settings = settings + ";SampleTypes=" + CurrentDRCTransformSettings.Type;
            }
            _tableDetails = ParamTableDetails.Parse(settings);
            _seriesTableEditor.InitializeCommonSettings(_tableDetails);
        }

        /// <summary>
        /// A null section leaves the defaults in place: no description, _transNum 0, and no sample
        /// type selector. Subscribing to XmlSourceUpdateRequired makes every later config change go
        /// through OnXmlSourceUpdateRequired.
        /// </summary>
        private void Initialize(DoseResponseSection section)
        {
            _saveDelayEngine.Elapsed += this.OnSaveDelayElapsed;

            if (section != null)
            {
                if (!string.IsNullOrEmpty(section.Description))
                {
                    Description = section.Description;
                }

                _transNum = section.TransNum;
                _transNums = section.TransNums;
                if (_transNums?.Any() == true)
                {
                    _isMultipleTargetEditing = true;
                    _transNum = _transNums.First();
                }
                _showSampleTypesSelector = section.ShowSampleTypesSelector;
            }

            TableEditor = _paramLayoutControl;
            DataHub.XmlSourceUpdateRequired += this.OnXmlSourceUpdateRequired;
        }

        /// <summary>
        /// This can be called from the delay engine's callback as well as directly. The save is
        /// therefore marshalled to the TableEditor dispatcher's thread.
        /// </summary>
        private void OnSaveDelayElapsed(object state)
        {
            InvokeOnUiThread(SaveEditorData);
        }

        /// <summary>
        /// Edits made while an editor is being populated are ignored. Every other change restarts
        /// the delay, so only the last change in a burst leads to a save.
        /// </summary>
        private void OnEditorDataChanged(object sender, EventArgs e)
        {
            if (_isUpdatingEditor)
                return;

            _saveDelayEngine.Restart(ObjectHolder.Value);
        }

        /// <summary>
        /// A change to the user layout or plate data can alter positions and sample types, so the
        /// current editor and the sample type list are rebuilt.
        /// </summary>
        private void OnLayoutChanged(object sender, PlateBaseContainerChangedEventArgs<double> e)
        {
            InvokeOnUiThread(RefreshEditor);
        }

        /// <summary>
        /// The layout handlers are removed first so that the re-subscription at the end never
        /// attaches them twice. They stay detached whenever the editor is unavailable or the config
        /// is missing.
        /// </summary>
        private void OnXmlSourceUpdateRequired(object sender, UpdateReason reason)
        {
            if (_isSavingConfig)
                return;

            DataHub.Layout.UserLayoutChanged -= this.OnLayoutChanged;
            DataHub.Layout.PlateDataContainerChanged -= this.OnLayoutChanged;

            // The multi-target settings must be read before UpdateAvailability, because
            // AreTransformsConsistent checks them and GetMultipleTargetSettings may set the error
            // text.
            MtaConfig = DataHub.GetMTAConfig();
            MultipleTargetEditingDRCTransformSettings = GetMultipleTargetSettings();

            UpdateTransformNames();
            UpdateAvailability();

            if (!IsTableEditorAvailable || MtaConfig == null)
                return;

            CurrentDRCTransformSettings = GetSelectedTransformSettings();
            UpdateDoseBySelection();
            UpdateEditor();
            UpdateSampleTypes();

            DataHub.Layout.UserLayoutChanged += this.OnLayoutChanged;
            DataHub.Layout.PlateDataContainerChanged += this.OnLayoutChanged;
        }

        /// <summary>
        /// The field is written directly rather than through the DoseBySelectedIndex setter.
        /// Loading the selection therefore does not save the config or rebuild the editor a second
        /// time.
        /// </summary>
        private void UpdateDoseBySelection()
        {
            _doseBySelectedIndex = (int)CurrentDRCTransformSettings.DoseBy;
            RaisePropertyChanged(nameof(DoseBySelectedIndex));
        }

        /// <summary>
        /// The error panel shows when the targets are inconsistent or no transform names were
        /// found, and the table editor is its exact inverse. The sample type selector also needs
        /// the section flag, and the description needs non-empty text.
        /// </summary>
        private void UpdateAvailability()
        {
            IsErrorNotificationAvailable = !AreTransformsConsistent() || _transformNames?.Any() != true;

            IsTableEditorAvailable = !IsErrorNotificationAvailable;
            IsSampleTypesSelectorAvailable = IsTableEditorAvailable && _showSampleTypesSelector;
            IsDescriptionAvailable = !IsErrorNotificationAvailable && !string.IsNullOrEmpty(Description);
        }

        /// <summary>
        /// Single-target mode is always consistent. In multi-target mode, any missing transform
        /// makes the lengths differ and the method returns false. For example, with _transNums
        /// {2,5} and transform 5 absent, the result is false and the missing-transform message
        /// stays in place. Otherwise every setting must equal the first one.
        /// </summary>
        private bool AreTransformsConsistent()
        {
            if (!_isMultipleTargetEditing)
                return true;

            if (MultipleTargetEditingDRCTransformSettings.Length != _transNums.Length)
            {
                return false;
            }

            if (MultipleTargetEditingDRCTransformSettings.Length == 1)
            {
                return true;
            }

            bool areAllTheTransformsTypesAndDIREctionEqual =  MultipleTargetEditingDRCTransformSettings.Skip(1).All(settings => MultipleTargetEditingDRCTransformSettings.First().Equals(settings));
            if (!areAllTheTransformsTypesAndDIREctionEqual)
            {
                ErrorNotificationDescription = DivergentDosesMessage;
            }

            return areAllTheTransformsTypesAndDIREctionEqual;
        }

        /// <summary>
        /// IsTableEditor is assigned last so that the chosen control is filled before it is swapped
        /// into TableEditor.
        /// </summary>
        private void UpdateEditor()
        {
            if (!IsTableEditorAvailable)
                return;

            _isMultiplex = DataHub.Layout.IsMultiplex;
            // The DoseBy value ByContainers shows the per-position layout control. Every other value
            // shows the series table editor.
            bool isTableEditor = CurrentDRCTransformSettings.DoseBy == DoseResponseCurvesSettingsDoseBy.ByContainers;
            if (isTableEditor)
            {
                UpdateLayoutControl(CurrentDRCTransformSettings);
            }
            else
            {
                UpdateSeriesEditor();
                _seriesTableEditor.FocusFirstCell();
            }
            IsTableEditor = isTableEditor;
        }

        /// <summary>
        /// In multi-target mode the first target is the one being edited, so only the others
        /// receive its values. UncommonDoses is copied with CreateCopy so that no two transforms
        /// share one object. The whole MtaConfig then replaces the one in ConfigXml and is saved.
        /// </summary>
        private void SaveConfig()
        {
            _isSavingConfig = true;
            if (_isMultipleTargetEditing)
            {
                if (_transNums.Length > 1)
                {
                    foreach (var settings in MultipleTargetEditingDRCTransformSettings.Skip(1))
                    {
                        settings.Type = CurrentDRCTransformSettings.Type;
                        settings.DoseBy = CurrentDRCTransformSettings.DoseBy;
                        settings.Doses = CurrentDRCTransformSettings.Doses;
                        settings.UncommonDoses = CurrentDRCTransformSettings.UncommonDoses.CreateCopy();
                    }
                }
            }

            DataHub.SaveUpdatedConfigFile(MatrixTransformXmlHelper.ReplaceMtaConfig(DataHub.ConfigXml, MtaConfig), false);
            _isSavingConfig = false;
            // RaiseDataChanged runs only after the flag is cleared, so any reload it causes is
            // processed.
            RaiseDataChanged(false);
        }

        /// <summary>
        /// Each 1-based number indexes the full transform list. An entry that is out of range, or
        /// whose settings are not DoseResponseCurvesSettings, is recorded as missing. For example,
        /// {3,7,9} with 7 and 9 absent returns one setting and uses the plural message listing 7
        /// and 9.
        /// </summary>
        private DoseResponseCurvesSettings[] GetMultipleTargetSettings()
        {
            List<DoseResponseCurvesSettings> transforms = new List<DoseResponseCurvesSettings>();
            List<int> missingTransforms = new List<int>();

            for (int index = 0; index < _transNums.Length; index++)
            {
                int transNum = _transNums[index];
                object settingsItem = MtaConfig?.Transforms.Transform?.ElementAtOrDefault(transNum - 1)?.Settings.Item;

                var settings = settingsItem as DoseResponseCurvesSettings;
                if (settings == null)
                {
                    missingTransforms.Add(transNum);
                }
                else
                {
                    transforms.Add(settings);
                }
            }

            if (missingTransforms.Any())
            {
                ErrorNotificationDescription = missingTransforms.Count == 1
                        ? string.Format(MissingTransformFormat, missingTransforms[0])
                        : string.Format(MissingTransformsFormat, CsvFormatter.ConvertToCsv(missingTransforms, CultureInfoHolder.Value));
            }
            return transforms.ToArray();
        }

        /// <summary>
        /// The index counts only 'Dose Response Curves' transforms. An out-of-range index,
        /// including -1, yields a new default settings object, so callers never receive null.
        /// </summary>
        private DoseResponseCurvesSettings GetSelectedTransformSettings()
        {
            Transform selectedTransform = MtaConfig.Transforms.Transform
                                                   .Where(transform => transform.ClassName == ClassName.DoseResponseCurves)
                                                   .ElementAtOrDefault(_selectedTransformIndex);
            return selectedTransform?.Settings.Item as DoseResponseCurvesSettings ?? new DoseResponseCurvesSettings();
        }

        /// <summary>
        /// _editableTypes is parsed even before the editor is loaded, because sample types and
        /// flashing depend on it. Filling the editor waits until OnSeriesEditorLoaded calls this
        /// method again.
        /// </summary>
        private void UpdateSeriesEditor()
        {
            _editableTypes = CsvFormatter.ReadCsvToInts(CurrentDRCTransformSettings.Type, CultureInfoHolder.Value);
            if (!_seriesTableEditor.IsLoaded)
                return;

            _paramLayoutControl.EditableTypes = _editableTypes;
            InitializeTableDetails();

            _isUpdatingEditor = true;
            _seriesTableEditor.UpdateContext(_tableDetails, Layout, NumContainers);
            _seriesTableEditor.RightColumnData = GetDoses(CurrentDRCTransformSettings);
            _isUpdatingEditor = false;
        }

        /// <summary>
        /// Doses come from the editor's right column. Type is rebuilt from the checked sample
        /// types, so unchecked types drop out of the saved settings.
        /// </summary>
        private void SaveSeriesEditorData()
        {
            string doses = CsvFormatter.ConvertToCsv(_seriesTableEditor.GetRightColumnData(), CultureInfoHolder.Value);
            CurrentDRCTransformSettings.Doses = doses;
            CurrentDRCTransformSettings.Type = CsvFormatter.ConvertToCsv(CheckableSampleTypes.Where(item => item.IsSelected).Select(item => item.Value), CultureInfoHolder.Value);
            SaveConfig();
        }

        private string[] GetDoses(DoseResponseCurvesSettings settings)
        {
            return CsvFormatter.ReadCsvToStrings(settings.Doses, CultureInfoHolder.Value);
        }

        private void OnSeriesEditorLoaded(object sender, RoutedEventArgs e)
        {
            UpdateSeriesEditor();
            _seriesTableEditor.FocusFirstCell();
            FlashSelectedPositions();
        }

        private void OnSeriesEditorUnloaded(object sender, RoutedEventArgs e)
        {
            PlateControlPreviewer?.ClearFlashedPositions();
        }

        private void OnSeriesEditorSelectionChanged(object sender, EventArgs e)
        {
            RequestFlashUpdate();
        }

        /// <summary>
        /// With no doses, the flashed positions are cleared. Otherwise, positions of editable types
        /// are grouped by group and type, and within each group the selected rows are taken by
        /// order. For example, with AbsoluteSelectedRow 1, a replicate range of 2 and a group at
        /// indices 4,5,6,7, positions 5 and 6 flash. Index 0 is excluded.
        /// </summary>
        public override void FlashSelectedPositions()
        {
            if (!_seriesTableEditor.RightColumnData.Any())
            {
                PlateControlPreviewer.ClearFlashedPositions();
                return;
            }

            if (!IsActivated || Layout == null)
                return;

            int containerIndex = _isMultiplex ? 0 : PlateControlPreviewer?.SelectedContainerIndex ?? 0;

            var positions = Layout.GetCorrespondingContainer(containerIndex)
                                  .IndexedPositions()
                                  .Where(position => _editableTypes.Contains(position.TypeId))
                                  .GroupBy(position => new
                                      {
                                          position.Group,
                                          position.TypeId,
                                      })
                                  .SelectMany(group => group.Skip(_seriesTableEditor.AbsoluteSelectedRow)
                                                            .Take(_seriesTableEditor.AbsoluteSelectedReplicateRange))
                                  .Select(position => position.Index)
                                  .Where(index => index != 0);
            PlateControlPreviewer?.FlashPositions(positions.ToList());
        }

        /// <summary>
        /// When there is no layout or no container data, the method returns after setting only the
        /// editable types, and the control keeps its previous contents. The later assignments run
        /// under _isUpdatingEditor, so any DataChanged they raise is not saved back.
        /// </summary>
        private void UpdateLayoutControl(DoseResponseCurvesSettings settings)
        {
            _paramLayoutControl.EditableTypes = _editableTypes = CsvFormatter.ReadCsvToInts(settings.Type, CultureInfoHolder.Value);

            var dosesData = GetDosesData(settings);
            if (Layout == null || dosesData?.Containers == null)
                return;

            _isUpdatingEditor = true;
            _paramLayoutControl.IsAllPlatesMode = dosesData.UseCommonContainer;
            _paramLayoutControl.Containers = dosesData.Containers;
            _paramLayoutControl.Layout = Layout;
            _paramLayoutControl.IsInMultipleContainerView = Containers.Count > 1;
            _paramLayoutControl.UsePlexContainers = _isMultiplex;

            _isUpdatingEditor = false;
        }

        /// <summary>
        /// DRCUncommonDosesHelper derives the uncommon doses from the control's contents, using
        /// _commonDoses from the last GetDosesData call and the existing UncommonDoses.
        /// </summary>
        private void SaveLayoutControlData()
        {
            var uncommonDoses = DRCUncommonDosesHelper.GetUncommonDosesSettingsData(_paramLayoutControl, Layout, Containers, _editableTypes, CurrentDRCTransformSettings.UncommonDoses, _commonDoses);
            CurrentDRCTransformSettings.UncommonDoses = uncommonDoses;

            CurrentDRCTransformSettings.Type = CsvFormatter.ConvertToCsv(CheckableSampleTypes.Where(item => item.IsSelected).Select(item => item.Value), CultureInfoHolder.Value);

            SaveConfig();
        }

        /// <summary>
        /// This also refreshes _commonDoses from the Doses text. The serializer combines those
        /// common doses with UncommonDoses into the containers the layout control shows.
        /// </summary>
        private DosesData GetDosesData(DoseResponseCurvesSettings settings)
        {
            _commonDoses = CsvFormatter.ReadCsvToDoubles(settings.Doses, CultureInfoHolder.Value);
            return DRCSerializer.GetDosesData(Layout, Containers, settings.UncommonDoses, _editableTypes, _commonDoses);
        }

        /// <summary>
        /// IndexesWhere yields zero-based positions among all transforms. For example, classes [A,
        /// DRC, B, DRC] give {1,3} and names "2. …" and "4. …". With _transNum 4 the match is at
        /// index 1, so one name is listed and the selected index is 1, which is the same position
        /// GetSelectedTransformSettings reads. With _transNum 3 there is no match, so the list is
        /// empty, an error is set and the index becomes -1.
        /// </summary>
        private void UpdateTransformNames()
        {
            _isUpdatingTransforms = true;
            var all = DataHub.GetTransformClassNames();
            var transNumBasedOnToolType = all != null
                ? NormeRex.Data.Helpers.EnumerableExtensions.IndexesWhere(all, className => className == ClassName.DoseResponseCurves).ToArray()
                : Array.Empty<int>();

            if (_transNum > 0)
            {
                int index = NormeRex.Data.Helpers.EnumerableExtensions.IndexWhere(transNumBasedOnToolType, transformIndex => transformIndex + 1 == _transNum);
                if (index != -1)
                {
                    transNumBasedOnToolType = new[] {transNumBasedOnToolType[index]};
                }
                else
                {
                    transNumBasedOnToolType = Array.Empty<int>();
                    ErrorNotificationDescription = string.Format(MissingTransformFormat, _transNum);
                }
                _transformNames.Clear();
                NormeRex.Common.CollectionExtensions.AddRange(_transformNames, GetTransformNames(transNumBasedOnToolType));
                _selectedTransformIndex = index;
            }
            else
            {
                if (transNumBasedOnToolType.Any() == false)
                {
                    _transformIndexes = Array.Empty<int>();
                    _transformNames.Clear();
                }

                // When nothing changed, the method returns early. IsTransformSelectionAvailable is
                // re-raised but not recomputed.
                if (!HaveTransformsChanged(transNumBasedOnToolType))
                {
                    _isUpdatingTransforms = false;
                    RaisePropertyChanged(nameof(IsTransformSelectionAvailable));
                    return;
                }

                _transformIndexes = transNumBasedOnToolType.ToArray();

                int previousIndex = SelectedTransformIndex;
                _transformNames.Clear();
                NormeRex.Common.CollectionExtensions.AddRange(_transformNames, GetTransformNames(_transformIndexes));
                // The previous selection is clamped to the new list. For example, a previous index
                // of 2 with two names becomes 1, and -1 becomes 0. An empty list yields -1.
                _selectedTransformIndex = previousIndex >= _transformNames.Count ? _transformNames.Count - 1 : previousIndex == -1 ? 0 : previousIndex;

                RaisePropertyChanged(nameof(SelectedTransformIndex));
                RaisePropertyChanged(nameof(TransformNames));
            }
            _isUpdatingTransforms = false;
            IsTransformSelectionAvailable = transNumBasedOnToolType.Length > 1;
        }

        /// <summary>
        /// A non-empty list of a different length counts as changed, and equal lengths are compared
        /// element by element. The caller clears _transformIndexes before an empty result reaches
        /// here, so empty against empty compares equal and reports no change.
        /// </summary>
        private bool HaveTransformsChanged(int[] transformIndexes)
        {
            if (transformIndexes.Any() && (_transformIndexes.Length != transformIndexes.Length))
                return true;

            if (_transformIndexes.Length == transformIndexes.Length)
            {
                return !_transformIndexes.SequenceEqual(transformIndexes);
            }
            return false;
        }

        /// <summary>
        /// Each name is the 1-based transform number followed by the class display name, for
        /// example "4. " plus that name for index 3.
        /// </summary>
        private IEnumerable<string> GetTransformNames(int[] transformIndexes)
        {
            return transformIndexes.Select(transformIndex => $"{transformIndex + 1}. {TransformsInformation.DictionaryInfo[ClassName.DoseResponseCurves].DisplayName}");
        }

        /// <summary>
        /// Handlers on the old items are removed before the list is replaced, so discarded items no
        /// longer reach OnSampleTypeSelectedChanged. Each item's Value is parsed with int.Parse, so
        /// a Value that is not an integer throws here.
        /// </summary>
        private void UpdateSampleTypes()
        {
            _checkableSampleTypes?.ForEach(UnsubscribeSampleType);
            CheckableSampleTypes = LayoutHelper.BuildSampleTypesCollection(Layout).Select(x => new CheckableItem(x));

            foreach (CheckableItem checkableItem in _checkableSampleTypes)
            {
                checkableItem.IsSelected = _editableTypes.Contains(int.Parse(checkableItem.Value));
                checkableItem.IsSelectedChanged += this.OnSampleTypeSelectedChanged;
            }

            UpdateSampleTypesSummary();
        }

        /// <summary>
        /// Toggling a sample type saves at once instead of waiting for the delay. The save writes
        /// the checked types into Type, and UpdateEditor then re-reads them into _editableTypes.
        /// </summary>
        private void OnSampleTypeSelectedChanged(ICheckableItem item, bool isSelected)
        {
            UpdateSampleTypesSummary();
            OnSaveDelayElapsed(ObjectHolder.Value);
            UpdateEditor();
        }

        private void UpdateSampleTypesSummary()
        {
            SampleTypesSummary = SelectionSummaryBuilder.Build(_checkableSampleTypes);
        }

        /// <summary>
        /// Focus and flashing apply only to the series editor. The layout control path returns
        /// right after the base activation.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            if (IsTableEditor)
            {
                return;
            }

            _seriesTableEditor.FocusFirstCell();
            FlashSelectedPositions();
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            if (IsTableEditor)
            {
                return;
            }

            PlateControlPreviewer?.ClearFlashedPositions();
        }

        protected override bool ComputeReadOnly()
        {
            return base.ComputeReadOnly() || !Permissions.CanModifyInputData;
        }

        /// <summary>
        /// Both controls receive the flag, so whichever one IsTableEditor shows later already
        /// matches the current read-only state.
        /// </summary>
        protected override void RefreshReadOnly()
        {
            base.RefreshReadOnly();
            _paramLayoutControl.IsReadOnly = IsReadOnly;
            _seriesTableEditor.IsReadOnly = IsReadOnly;
        }

        /// <summary>
        /// Runs the action inline when already on the TableEditor dispatcher's thread. Otherwise it
        /// uses the synchronous Dispatcher.Invoke, so the caller waits until the action has
        /// finished.
        /// </summary>
        private void InvokeOnUiThread(Action action)
        {
            if (Thread.CurrentThread == TableEditor.Dispatcher.Thread)
            {
                action();
                return;
            }

            TableEditor.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// The control currently shown decides which settings are written: uncommon doses from the
        /// layout control, or the Doses list from the series editor.
        /// </summary>
        private void SaveEditorData()
        {
            if (IsTableEditor)
                SaveLayoutControlData();
            else
                SaveSeriesEditorData();
        }

        private void RefreshEditor()
        {
            UpdateEditor();
            UpdateSampleTypes();
        }

        private void UnsubscribeSampleType(CheckableItem item)
        {
            item.IsSelectedChanged -= this.OnSampleTypeSelectedChanged;
        }
    }
}
