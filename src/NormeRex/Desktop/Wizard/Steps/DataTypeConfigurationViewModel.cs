/*
 * Backs a wizard step where the user builds an ordered list of measurement matrices and edits the
 * selected one through a shared details editor. Add, remove and move commands change the list,
 * then re-raise the option-enabled flags and fire CollectionChanged. The selected index is not
 * stored: it is read back from whichever matrix the editor currently holds. Results come out as
 * numeric matrices built with the detection technologies, or as field matrices. Each matrix's
 * formatting can also be written back into the shared settings object, which is then saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class DataTypeConfigurationViewModel : ObservableObject
    {
        private readonly NormeRex.PlugIns.Configuration.ICommonSettings _commonSettings;
        private readonly ProtocolWizardSettings _settings;
        private readonly ProtocolWizardSettingsTechnology _defaultDetectionTechnology;
        private readonly ObservableCollection<MatrixDetailsViewModel> _matrices = new ObservableCollection<MatrixDetailsViewModel>();
        private readonly MatrixDetailsEditorViewModel _matrixDetailsEditor;
        private readonly RelayCommand _addMeasurementsCommand;
        private readonly RelayCommand _removeMeasurementsCommand;
        private readonly RelayCommand _moveUpMeasurementsCommand;
        private readonly RelayCommand _moveDownMeasurementsCommand;
        private bool _isMoveUpEnabled;
        private bool _isMoveDownEnabled;
        private bool _isRemoveEnabled;
        private bool _isKineticIncludeTimeStamps;
        private bool _isSpectralIncludeWavelength;
        /// <summary>
        /// The five matrix types offered for new entries, in the order listed in the constructor.
        /// </summary>
        private readonly IEnumerable<MatrixTypeViewModel> _matrixTypes;
        private MatrixTypeViewModel _selectedMatrixType;

        /// <summary>
        /// Backing delegate for CollectionChanged, combined and removed through the explicit add
        /// and remove accessors.
        /// </summary>
        private Action _collectionChanged;

        public DataTypeConfigurationViewModel(NormeRex.PlugIns.IDependencyContainer container, ProtocolWizardSettingsTechnology defaultDetectionTechnology)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }
            _commonSettings = container.Resolve<NormeRex.PlugIns.Configuration.ICommonSettings>();
            // The settings object is read once here. SaveNewDetectionTechnologySettings changes
            // this same instance and passes it back to Save.
            _settings = CommonSettings.ProtocolWizardSettings;
            _matrixTypes = new[]
            {
                new MatrixTypeViewModel(MatrixType.Numeric), new MatrixTypeViewModel(MatrixType.Kinetics), new MatrixTypeViewModel(MatrixType.Spectral), new MatrixTypeViewModel(MatrixType.Image), new MatrixTypeViewModel(MatrixType.Manual),
            };
            _defaultDetectionTechnology = defaultDetectionTechnology;
            _matrixDetailsEditor = new MatrixDetailsEditorViewModel(container);
            // The second argument is MvvmLight's keepTargetAlive flag. Every command starts out
            // with it set to false.
            _addMeasurementsCommand = new RelayCommand(AddMeasurements, false);
            _removeMeasurementsCommand = new RelayCommand(RemoveMeasurements, false);
            _moveUpMeasurementsCommand = new RelayCommand(MoveUpMeasurements, false);
            _moveDownMeasurementsCommand = new RelayCommand(MoveDownMeasurements, false);
        }

        private NormeRex.PlugIns.Configuration.ICommonSettings CommonSettings => _commonSettings;
        private ProtocolWizardSettings Settings => _settings;
        private ProtocolWizardSettingsTechnology[] Technologies => Settings.DetectionTechnologies;
        private ProtocolWizardSettingsTechnology DefaultDetectionTechnology => _defaultDetectionTechnology;

        public IEnumerable<MatrixDetailsViewModel> Matrices => _matrices;
        public MatrixDetailsEditorViewModel MatrixDetailsEditor => _matrixDetailsEditor;
        /// <summary>
        /// Derived from the editor's Matrix. The getter returns -1 when the editor holds null or a
        /// matrix no longer in the list.
        /// </summary>
        public int SelectedMatrixIndex
        {
            get => _matrices.IndexOf(MatrixDetailsEditor.Matrix);
            set
            {
                // Any out-of-range value, including -1, clears the editor instead of throwing.
                MatrixDetailsEditor.Matrix = value >= 0 && value < _matrices.Count ? _matrices[value] : null;
                // Raised on every set, even an unchanged one, and only after the editor is
                // updated, so the getter already reports the new position.
                RaisePropertyChanged("SelectedMatrixIndex");
                UpdateRearrangingButtons();
            }
        }

        public bool IsMoveUpEnabled { get => _isMoveUpEnabled; set { Set(ref _isMoveUpEnabled, value); } }

        public bool IsMoveDownEnabled { get => _isMoveDownEnabled; set { Set(ref _isMoveDownEnabled, value); } }

        public bool IsRemoveEnabled { get => _isRemoveEnabled; set { Set(ref _isRemoveEnabled, value); } }

        public bool IsKineticIncludeTimeStamps { get => _isKineticIncludeTimeStamps; set { Set(ref _isKineticIncludeTimeStamps, value); } }

        public bool IsSpectralIncludeWavelength { get => _isSpectralIncludeWavelength; set { Set(ref _isSpectralIncludeWavelength, value); } }

        /// <summary>
        /// Computed on each read, so UpdateEnabledOptions must raise it by hand after list changes.
        /// An empty list gives false.
        /// </summary>
        public bool KineticTimeStampsOptionEnabled => _matrices.Any(m => m.Matrix.Type == MatrixType.Kinetics);

        public bool SpectralWavelengthOptionEnabled => _matrices.Any(m => m.Matrix.Type == MatrixType.Spectral);

        public IEnumerable<MatrixTypeViewModel> MatrixTypes => _matrixTypes;

        public MatrixTypeViewModel SelectedMatrixType { get => _selectedMatrixType; set { Set(ref _selectedMatrixType, value); } }

        public RelayCommand AddMeasurementsCommand => _addMeasurementsCommand;

        public RelayCommand RemoveMeasurementsCommand => _removeMeasurementsCommand;

        public RelayCommand MoveUpMeasurementsCommand => _moveUpMeasurementsCommand;

        public RelayCommand MoveDownMeasurementsCommand => _moveDownMeasurementsCommand;

        public event Action CollectionChanged
        {
            add { _collectionChanged += value; }
            remove { _collectionChanged -= value; }
        }

        /// <summary>
        /// Only numeric matrices are passed on, in list order. The kinetics time-stamp choice and
        /// the technologies from settings shape the built result.
        /// </summary>
        public IEnumerable<MatrixWithDetectionTechnology> GetNumericMatrices()
        {
            var matrices = Matrices.Where(m => m.Matrix.IsNumeric()).Select(m => m.Matrix);
            var options = new MeasurementsBuildOptions { KineticsIncludeTimeStamp = IsKineticIncludeTimeStamps };
            return MeasurementsBuilder.Build(matrices, options, Technologies);
        }

        public IEnumerable<Matrix> GetFieldMatrices()
        {
            return Matrices.Where(m => m.Matrix.IsField()).Select(m => m.Matrix);
        }

        /// <summary>
        /// Matrices are visited in list order. When two share a technology name, the later one's
        /// formatting overwrites the earlier one's before the single save.
        /// </summary>
        public void SaveNewDetectionTechnologySettings()
        {
            foreach (var matrix in Matrices.Select(m => m.Matrix))
            {
                SaveNewDetectionTechnologySetting(matrix.DetectionTechnologyName, matrix.NumericalFormatting);
            }
            CommonSettings.Save(Settings, true);
        }

        private void SaveNewDetectionTechnologySetting(string name, MatrixNumericalFormatting numericalFormatting)
        {
            // Names match case-insensitively and the first match wins. A name with no configured
            // technology is skipped silently.
            var matchingOptions = Technologies.FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (matchingOptions == null)
            {
                return;
            }
            // Only the formatting type and precision are copied. The type is converted into the
            // settings' own representation first.
            matchingOptions.Formatting = numericalFormatting.Type.ToPwsType();
            matchingOptions.Precision = numericalFormatting.Precision;
        }

        private void AddMeasurements()
        {
            if (SelectedMatrixType == null)
            {
                return;
            }
            // Built against the current list, so the new matrix can take the existing ones into
            // account.
            var m = CreateMatrix();
            _matrices.Add(m);
            // Selects the appended entry. For example, adding to a two-item list gives index 2,
            // which also refreshes the rearranging buttons.
            SelectedMatrixIndex = _matrices.Count - 1;
            UpdateEnabledOptions();
        }

        private MatrixDetailsViewModel CreateMatrix()
        {
            // AddMeasurements calls this only once SelectedMatrixType is set.
            var matrixType = SelectedMatrixType.Type;
            var detectionTechnology = DefaultDetectionTechnology;
            var allMatrices = _matrices.Select(m => m.Matrix).ToArray();
            var matrix = MeasurementsBuilder.BuildMatrix(matrixType, detectionTechnology, allMatrices);
            return new MatrixDetailsViewModel(matrix);
        }

        private void RemoveMeasurements()
        {
            if (IsInRange(SelectedMatrixIndex))
            {
                _matrices.RemoveAt(SelectedMatrixIndex);
            }
            // Math.Min yields 0 for any non-empty list and -1 once the list is empty. For example,
            // removing one of three items leaves two, so min(1, 0) = 0 selects the first. Removing
            // the last item gives -1, which clears the editor.
            SelectedMatrixIndex = Math.Min(_matrices.Count - 1, 0);
            UpdateEnabledOptions();
        }

        private void MoveUpMeasurements()
        {
            // The editor keeps the same matrix object, so after the move SelectedMatrixIndex
            // follows it to its new position.
            if (!MoveMatrix(SelectedMatrixIndex, SelectedMatrixIndex - 1))
            {
                return;
            }
            UpdateEnabledOptions();
        }

        private void MoveDownMeasurements()
        {
            if (!MoveMatrix(SelectedMatrixIndex, SelectedMatrixIndex + 1))
            {
                return;
            }
            UpdateEnabledOptions();
        }

        /// <summary>
        /// Both indexes must be valid. For example, moving from 0 to -1 returns false and leaves
        /// the list unchanged.
        /// </summary>
        private bool MoveMatrix(int from, int to)
        {
            if (!IsInRange(from) || !IsInRange(to))
            {
                return false;
            }
            _matrices.Move(from, to);
            return true;
        }

        private bool IsInRange(int i)
        {
            // Treats -1, meaning no selection, as out of range.
            return i > -1 && i < _matrices.Count;
        }

        private void UpdateRearrangingButtons()
        {
            // For example, with index 0 in a three-item list, Up is off, Down is on and Remove is
            // on. An empty list with index -1 turns all three off.
            IsMoveUpEnabled = SelectedMatrixIndex > 0;
            IsMoveDownEnabled = SelectedMatrixIndex < _matrices.Count - 1;
            IsRemoveEnabled = IsInRange(SelectedMatrixIndex);
        }

        private void UpdateEnabledOptions()
        {
            RaisePropertyChanged("KineticTimeStampsOptionEnabled");
            RaisePropertyChanged("SpectralWavelengthOptionEnabled");
            // Listeners are notified only after both computed flags have been re-raised.
            OnCollectionChanged();
        }

        private void OnCollectionChanged()
        {
            // Does nothing when there are no subscribers.
            _collectionChanged?.Invoke();
        }
    }
}
