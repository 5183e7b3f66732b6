/*
 * Backs a wizard step where the user picks either one data file or an ordered list of files for
 * import, and validates that choice. Browse fills the single Filename, while AddFile and
 * AddFileToList append IndexedFile entries whose 1-based Index matches their list position; remove
 * and move operations rebuild entries so that match holds. Property setters fan out into change
 * notifications, the ConfigurationChanged event, a warning refresh and auto-import enablement.
 * Validation rules registered at construction build an ImportSource through
 * GetImportFilesSelection and pass it to the resolved import validation service.
 * ValidateConfiguration shows any failures in a message box and records an audit entry when the
 * security rule fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data.Import;
using DataType = NormeRex.Data.DataType;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Validation;
using NormeRex.Desktop.Security;
using NormeRex.Common;

namespace NormeRex.Desktop.Wizard.Steps
{
    public sealed class DataFilesSelectorViewModel : DataValidationViewModel
    {
        /// <summary>
        /// Initial value of ImportConfigText; only the public setter replaces it.
        /// </summary>
        private const string DefaultImportConfigText = "Use existing measurement import configuration";
        private readonly IImportValidation _importValidation;
        private readonly ISecurityManagerClient _enhancedSecurity;
        private readonly IMessageBoxManager _messageBoxManager;
        private readonly IFileDialog _fileDialog;
        private readonly ILicenseFeatures _licenseFeatures;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Fixed at construction; gates the multiple-plate flag, the import-config flag and
        /// auto-import enablement, which all apply only to measurement data.
        /// </summary>
        private readonly DataType _dataType;
        private bool _warningMessageAvailable;
        private RichTextMessage _warningMessage;
        private bool _isOpenedAsMultiplePlate;
        private bool _isMultipleFilesSelected;
        private string _filename;
        private ObservableCollection<IndexedFile> _files;
        private string _fileNameSecurity;
        /// <summary>
        /// Starts as an empty list so UpdateButtonAvailability and the remove and move loops can
        /// run before any selection event arrives.
        /// </summary>
        private List<IndexedFile> _selectedFiles = new List<IndexedFile>();
        private int _selectedIndex;
        private bool _isMoveUpEnabled;
        private bool _isMoveDownEnabled;
        private bool _isRemoveFileEnabled;
        private bool _autoImportMeasurementsEnabled;
        private bool _autoImportMeasurements;
        private bool _importConfigExists;
        private string _importConfigText = DefaultImportConfigText;
        private bool _useExistingImportConfig;

        public DataFilesSelectorViewModel(IDependencyContainer container, bool isMultipleFilesAllowed, DataType dataType, bool importConfigExists) : base(container)
        {
            // Assigned before the property setters below, because they and
            // UpdateAutoImportMeasurementsEnability read DataType.
            _dataType = dataType;

            IsOpenedAsMultiplePlate = isMultipleFilesAllowed && DataType == DataType.Measurements;
            ImportConfigExists = importConfigExists && DataType == DataType.Measurements;
            // Example: for measurements with an existing config this sets true, so auto-import
            // enablement is set to false; the field already is false, so the guard in
            // AutoImportMeasurementsEnabled returns early. With no config it becomes true, which
            // also switches AutoImportMeasurements on.
            UseExistingImportConfig = ImportConfigExists;

            // The setters above touch none of these services, so resolving them afterwards is
            // fine.
            _importValidation = Container.Resolve<IImportValidation>();
            _enhancedSecurity = Container.Resolve<ISecurityManagerClient>();
            _messageBoxManager = Container.Resolve<IMessageBoxManager>();
            _fileDialog = Container.Resolve<IFileDialog>();
            _licenseFeatures = Container.Resolve<ILicenseFeatures>();
            _fileSystem = Container.Resolve<IFileSystem>();

            SelectionChangedCommand = new RelayCommand<IList>(SelectionChanged);
            BrowseCommand = new RelayCommand(Browse);
            AddFileCommand = new RelayCommand(AddFile);

            // AddFileToList reads Files.Count and the multi-file rule reads Files, so the
            // collection is created before validation is registered.
            Files = new ObservableCollection<IndexedFile>();

            // Runs last because it reads _licenseFeatures, resolved above, to decide whether the
            // security rule is added.
            AddValidation();
        }

        #region Services
        private IImportValidation ImportValidation => _importValidation;
        private ISecurityManagerClient EnhancedSecurity => _enhancedSecurity;
        private IMessageBoxManager MessageBoxManager => _messageBoxManager;
        private IFileDialog FileDialog => _fileDialog;
        private ILicenseFeatures LicenseFeatures => _licenseFeatures;
        private IFileSystem FileSystem => _fileSystem;
        #endregion
        #region Values
        private DataType DataType => _dataType;
        #endregion

        #region DataErrorInfo
        /// <summary>
        /// Built fresh on every read from the current results of all registered rules.
        /// </summary>
        public override string Error => GetCompleteErrorMessage();
        /// <summary>
        /// Re-runs the security rule on every read, so the value reflects the current selection.
        /// </summary>
        public bool HasSecurityErrors => GetHasSecurityErrors();
        public bool WarningMessageAvailable { get => _warningMessageAvailable; private set => _warningMessageAvailable = value; }
        public RichTextMessage WarningMessage { get => _warningMessage; private set => _warningMessage = value; }
        #endregion

        #region General Settings
        public bool IsOpenedAsMultiplePlate
        {
            get => _isOpenedAsMultiplePlate;
            set
            {
                _isOpenedAsMultiplePlate = value;
                RaisePropertyChanged(()=> IsOpenedAsMultiplePlate);
            }
        }
        
        /// <summary>
        /// Switches the source used by GetImportFilesSelection; raising Filename and refreshing the
        /// file headers makes the view re-query the rules, and the warning is re-read from the rule
        /// key of the newly active mode.
        /// </summary>
        public bool IsMultipleFilesSelected
        {
            get => _isMultipleFilesSelected;
            set
            {
                _isMultipleFilesSelected = value;
                RaisePropertyChanged(() => Filename);
                UpdateFileHeadersSameFile();
                RaisePropertyChanged(()=> IsMultipleFilesSelected);
                RaiseConfigurationChangedEvent();
                UpdateAutoImportMeasurementsEnability();
            }
        }
        #endregion

        #region File Names
        /// <summary>
        /// Also raises FileNameSecurity so the security rule is re-queried, then refreshes the
        /// warning, which reads the "Filename" or "Files" rule depending on the mode.
        /// </summary>
        public string Filename
        {
            get => _filename;
            set
            {
                _filename = value;
                RaisePropertyChanged(() => Filename);
                RaisePropertyChanged(()=> FileNameSecurity);
                RaiseConfigurationChangedEvent();
                UpdateAutoImportMeasurementsEnability();
                UpdateWarningMessage();
            }
        }
        public ObservableCollection<IndexedFile> Files 
        { 
            get => _files;
            set
            {
                _files = value;
                RaisePropertyChanged(()=> Files);
            }
        }
        /// <summary>
        /// Serves only as the property key for the security rule; that rule validates the current
        /// file selection, not this value.
        /// </summary>
        private string FileNameSecurity 
        { 
            get => _fileNameSecurity;
            set
            {
                _fileNameSecurity = value;
            }
        }
        /// <summary>
        /// SelectionChanged replaces the list and then adds items to it in place, so it raises this
        /// property again once the list is filled.
        /// </summary>
        public List<IndexedFile> SelectedFiles 
        {
            get => _selectedFiles; 
            set
            {
                _selectedFiles = value;
                RaisePropertyChanged(()=> SelectedFiles);
            }
        }
        #endregion
        #region File List Button Settings
        /// <summary>
        /// A 0-based position, while IndexedFile.Index is 1-based; the button states are recomputed
        /// from SelectedFiles, not from this number.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                UpdateButtonAvailability();
                RaisePropertyChanged(()=> SelectedIndex);
            }
        }
        public bool IsMoveUpEnabled
        {
            get => _isMoveUpEnabled;
            set
            {
                _isMoveUpEnabled = value;
                RaisePropertyChanged(()=> IsMoveUpEnabled);
            }
        }
        public bool IsMoveDownEnabled
        {
            get => _isMoveDownEnabled;
            set
            {
                _isMoveDownEnabled = value;
                RaisePropertyChanged(() => IsMoveDownEnabled);
            }
        }
        public bool IsRemoveFileEnabled
        {
            get => _isRemoveFileEnabled;
            set
            {
                _isRemoveFileEnabled = value;
                RaisePropertyChanged(() => IsRemoveFileEnabled);
            }
        }
        #endregion
        #region Auto Import Measurements
        /// <summary>
        /// The guard skips repeated values; otherwise the checkbox value follows enablement, so
        /// disabling clears AutoImportMeasurements and enabling turns it on.
        /// </summary>
        public bool AutoImportMeasurementsEnabled
        {
            get => _autoImportMeasurementsEnabled;
            set
            {
                if (_autoImportMeasurementsEnabled == value)
                {
                    return;
                }
                _autoImportMeasurementsEnabled = value;
                AutoImportMeasurements = _autoImportMeasurementsEnabled;
                RaisePropertyChanged(() => AutoImportMeasurementsEnabled);
            }
        }
        public bool AutoImportMeasurements 
        {
            get => _autoImportMeasurements;
            set
            {
                _autoImportMeasurements = value;
                RaisePropertyChanged(()=> AutoImportMeasurements);
            }
        }
        #endregion

        #region Import Config
        public bool ImportConfigExists 
        {
            get => _importConfigExists;
            set
            {
                _importConfigExists = value;
                RaisePropertyChanged(nameof(ImportConfigExists));
            }
        }
        public string ImportConfigText 
        {
            get => _importConfigText;
            set
            {
                _importConfigText = value;
                RaisePropertyChanged(()=> ImportConfigText);
            }
        }
        /// <summary>
        /// Changing this recomputes auto-import enablement, which for measurements is the opposite
        /// of this flag.
        /// </summary>
        public bool UseExistingImportConfig 
        {
            get => _useExistingImportConfig;
            set
            {
                _useExistingImportConfig = value;
                UpdateAutoImportMeasurementsEnability();
                RaisePropertyChanged(() => UseExistingImportConfig);
            }
        }
        #endregion

        #region Configuration Changed Event
        /// <summary>
        /// Raised when the single filename, the selection mode, or the contents or order of the
        /// file list change.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        private void RaiseConfigurationChangedEvent()
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion Configuration Changed Event

        #region Commands
        public RelayCommand<IList> SelectionChangedCommand { get; }
        public RelayCommand BrowseCommand { get; }
        public RelayCommand AddFileCommand { get; }

        /// <summary>
        /// Uses the dialog overload that returns several paths; each is appended in the returned
        /// order, and a cancelled dialog leaves the list untouched.
        /// </summary>
        private void AddFile()
        {
            if (!_fileDialog.TryOpenMeasurementsFile(out string[] filenames))
            {
                return;
            }

            foreach (var filename in filenames)
            {
                AddFileToList(filename);
            }
        }

        /// <summary>
        /// The single-path overload; assigning Filename triggers validation, the warning refresh
        /// and the configuration event.
        /// </summary>
        private void Browse()
        {
            if (!_fileDialog.TryOpenMeasurementsFile(out string filename))
            {
                return;
            }

            Filename = filename;
        }

        /// <summary>
        /// The view passes its selected items; each is cast to IndexedFile, so any other item type
        /// throws InvalidCastException. On null the list stays empty and the method returns before
        /// the button update.
        /// </summary>
        private void SelectionChanged(IList selectedFiles)
        {
            SelectedFiles = new List<IndexedFile>();
            if (selectedFiles == null)
            {
                return;
            }

            foreach (var file in selectedFiles)
            {
                SelectedFiles.Add((IndexedFile) file);
            }
            //Update Enablement of Buttons.
            UpdateButtonAvailability();
            RaisePropertyChanged(()=> SelectedFiles);
        }

        /// <summary>
        /// Example: with two files, the new entry gets Index 3 and SelectedIndex becomes 2, its
        /// 0-based position.
        /// </summary>
        public void AddFileToList(string path)
        {
            var newIndex = Files.Count;
            var newEntry = new IndexedFile(newIndex + 1, path);
            Files.Add(newEntry);
            SelectedIndex = Files.Count - 1;

            UpdateFileHeadersSameFile();
            RaiseConfigurationChangedEvent();
            UpdateAutoImportMeasurementsEnability();
        }

        /// <summary>
        /// Removes entries by their Index, then renumbers the survivors. Example: A1 B2 C3 D4 with
        /// B and C selected leaves A1 D4, renumbered to A1 D2; a SelectedIndex of 2 is then clamped
        /// to 1.
        /// </summary>
        public void RemoveFileFromList()
        {
            if (IsRemoveFileEnabled == false)
            {
                return;
            }
            var selectedIndex = SelectedIndex;
            foreach (var file in _selectedFiles)
            {
                var index = file.Index;
                Files.RemoveAll(i=>i.Index.Equals(index));
            }
            //Update all indexes
            for(int i = 0; i < Files.Count; i++)
            {
                var file = Files[i];
                // Each position gets a new IndexedFile, which the ObservableCollection reports as
                // a replace at that position.
                Files[i] = new IndexedFile(i+1, file.FileName);
            }
            //Move selected Index to a subsequent file.
            if (Files.Count > 0)
            {
                // When the list ends up empty, SelectedIndex keeps its old value.
                SelectedIndex = selectedIndex >= Files.Count ? Files.Count - 1 : selectedIndex;
            }

            UpdateFileHeadersSameFile();
            RaiseConfigurationChangedEvent();
            UpdateButtonAvailability();
            UpdateAutoImportMeasurementsEnability();
        }

        /// <summary>
        /// The selected entries are the objects from before the move, so their Index values give
        /// their old positions. Example: A1 B2 C3 with B and C selected: B swaps with A, then C
        /// swaps with A (now at position 1), giving B1 C2 A3.
        /// </summary>
        public void MoveFileUp()
        {
            if (IsMoveUpEnabled == false)
            {
                return;
            }

            var selectedIndex = SelectedIndex;
            //Make sure that we handle the correct files first. So Indexe are ascending.
            _selectedFiles.Sort((a, b) => a.Index.CompareTo(b.Index));
            foreach (var selectedFile in _selectedFiles)
            {
                var decrementedIndex = selectedFile.Index - 1;
                // Index 1 is already first and stays where it is.
                if (decrementedIndex <= 0)
                {
                    continue;
                }
                // Skips an Index that lies beyond the current list.
                if (decrementedIndex >= Files.Count)
                {
                    continue;
                }
                //Save current file
                var currentFile = Files[decrementedIndex];
                var fileToSwap = Files[decrementedIndex - 1];
                //Swap files but update Index in swapping file.
                Files[decrementedIndex] = new IndexedFile(fileToSwap.Index + 1, fileToSwap.FileName);
                Files[decrementedIndex - 1] = new IndexedFile(currentFile.Index - 1, currentFile.FileName);
            }
            //Moving up might let to negative Indexes. E.g. if first element is selected.
            SelectedIndex = selectedIndex > 0 ? selectedIndex - 1 : selectedIndex;
            UpdateFileHeadersSameFile();
            RaiseConfigurationChangedEvent();
        }

        public void MoveFileDown()
        {
            if(IsMoveDownEnabled == false)
            {
                return;
            }
            // Descending order lets a block of selected files move as one. Example: A1 B2 C3 with
            // A and B selected: B swaps with C, then A swaps with C (now at position 1), giving C1
            // A2 B3.
            var selectedIndex = SelectedIndex;
            //Make sure that we handle the correct files first. So Indexe are descending.
            _selectedFiles.Sort((a, b) => b.Index.CompareTo(a.Index));
            foreach (var selectedFile in _selectedFiles)
            {
                var deincrementedIndex = selectedFile.Index - 1;
                if(deincrementedIndex < 0)
                {
                    continue;
                }
                // An entry in the last position cannot move down and is skipped.
                if(deincrementedIndex >= Files.Count - 1)
                {
                    continue;
                }
                //Save current file
                var currentFile = Files[deincrementedIndex];
                var fileToSwap = Files[deincrementedIndex + 1];
                //Swap files but update Index in swapping file.
                Files[deincrementedIndex] = new IndexedFile(fileToSwap.Index - 1, fileToSwap.FileName);
                Files[deincrementedIndex + 1] = new IndexedFile(currentFile.Index + 1, currentFile.FileName);
            }
            //Move selected Index to a subsequent file.
            //Moving down might let to dangling Indexes. E.g. if last element is selected.
            SelectedIndex = selectedIndex <= Files.Count ? selectedIndex + 1 : selectedIndex;
            UpdateFileHeadersSameFile();
            RaiseConfigurationChangedEvent();
        }

        /// <summary>
        /// Raising Filename and refreshing the headers makes the rules re-evaluate before HasErrors
        /// is read. General errors take priority, so the security message appears only when no
        /// other error is present. The message body lists every failing rule through Error, and the
        /// method returns true only when no message was shown.
        /// </summary>
        public bool ValidateConfiguration(string title = null)
        {
            string messageBoxText = "";

            RaisePropertyChanged(() => Filename);
            UpdateFileHeadersSameFile();
            if(HasErrors == true)
            {
                messageBoxText = $"Please fix the following errors and try again:";
            }
            else if(HasSecurityErrors == true)
            {
                messageBoxText = $"Enhanced Security has blocked this data file from import:";
                // The audit entry is written only on the security branch and carries the joined
                // error text.
                EnhancedSecurity.AddAuditTrailEntryOperation("BlockImport", "Import blocked. Reason: " + Error);
            }

            var hasErrors = !string.IsNullOrEmpty(messageBoxText);
            if (hasErrors)
            {
                // A null title falls back to a fixed caption.
                var caption = title ?? "Invalid Configuration";
                var result = MessageBoxManager.Show($"{messageBoxText}\r\n\r\n{Error}",
                    caption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            return !hasErrors;
        }
        #endregion

        /// <summary>
        /// In single mode the source wraps Filename; otherwise it wraps every listed file in list
        /// order.
        /// </summary>
        public ImportSource GetImportFilesSelection()
        {
            if(IsMultipleFilesSelected == false)
            {
                var file = FileSystem.GetFile(Filename);
                return new ImportSource(file);
            }
            return new ImportSource(Files.Select(i => FileSystem.GetFile(i.FileName)));
        }

        #region Error Handling
        private bool GetHasSecurityErrors()
        {
            // Only the rule registered under FileNameSecurity counts as a security error. That
            // rule exists only when the EnhancedSecurity license feature is present, so without it this
            // is always false.
            var list = RuleMap.Where(i => i.Key.Equals("FileNameSecurity")).Select(i => i.Value).ToList();
            list.ForEach(i => i.Update());
            return list.Any(i => i.ValidationResult.IsSuccess == false);
        }

        private string GetCompleteErrorMessage()
        {
            // The security rule reuses the same rule objects as Filename and Files, so one failure
            // can appear under two keys; Distinct keeps a single "- message" line for each text.
            var list = RuleMap.Values.Where(i => i.ValidationResult.IsSuccess == false).Select(i => $"- {i.ValidationResult.ErrorMessage}").Distinct();
            return string.Join("\n", list);
        }
        #endregion

        #region Update Helpers
        /// <summary>
        /// Only a failed result whose type is Warning shows; errors and successes clear the
        /// warning.
        /// </summary>
        private void UpdateWarningMessage()
        {
            //Handle warnings. Simple, because there is only one warning.
            var key = IsMultipleFilesSelected ? "Files" : "Filename";
            var binder = RuleMap[key];
            var result = binder.ValidationResult;
            if(result != null && result.IsSuccess == false && result.ErrorType == ErrorType.Warning)
            {
                WarningMessage = binder.ValidationResult.ErrorMessage;
                WarningMessageAvailable = true;
            }
            else
            {
                WarningMessage = "";
                WarningMessageAvailable = false;
            }
            RaisePropertyChanged(() => WarningMessage);
            RaisePropertyChanged(() => WarningMessageAvailable);
        }
        /// <summary>
        /// Index minus 1 is the list position. Example: with three files and Index 3 selected, move
        /// up is enabled and move down is not; remove needs every selected entry to lie inside the
        /// list.
        /// </summary>
        private void UpdateButtonAvailability()
        {
            //Check if all Selected Files are in List and sortable
            IsMoveUpEnabled = SelectedFiles.Any() && SelectedFiles.All(i => i.Index - 1 > 0);
            IsMoveDownEnabled = SelectedFiles.Any() && SelectedFiles.All(i => i.Index - 1 < Files.Count - 1);
            IsRemoveFileEnabled = SelectedFiles.Count > 0 && SelectedFiles.All(i => i.Index - 1 >= 0 && i.Index - 1 < Files.Count);
        }
        #endregion
        #region Add Validation
        /// <summary>
        /// The security key gets the same two rule instances, so its result matches the file rules
        /// while the license feature is present.
        /// </summary>
        private void AddValidation()
        {
            var isSingleValidation = CreateSingleValidation();
            var isMultiValidation = CreateMultiValidation();
            
            AddRule(() => Filename, isSingleValidation);
            AddRule(() => Files, isMultiValidation);

            if (_licenseFeatures.HasFeature(Features.EnhancedSecurity))
            {
                AddRule(() => FileNameSecurity, isSingleValidation, isMultiValidation);
            }
        }

        private IValidationRule CreateSingleValidation()
        {
            // Passed as a delegate, so the rule reads the current mode each time it runs rather
            // than the mode at construction.
            bool Condition() => IsMultipleFilesSelected == true;
            return new ConditionalValidationRule(Condition, Validate);
        }
        private IValidationRule CreateMultiValidation()
        {
            bool Condition() => IsMultipleFilesSelected == false;
            return new ConditionalValidationRule(Condition, ValidateMultipleFiles);
        }
        
        private ValidationResult Validate()
        {
            // Goes through GetImportFilesSelection, so the validated source follows the current
            // mode.
            return ValidateImportSource(GetImportFilesSelection());
        }

        private ValidationResult ValidateImportSource(ImportSource source)
        {
            return ImportValidation.ValidateImportSource(source, DataType);
        }

        private ValidationResult ValidateMultipleFiles()
        {
            // Same path as Validate; the source is picked by IsMultipleFilesSelected, not by which
            // rule calls this.
            return ValidateImportSource(GetImportFilesSelection());
        }
        #endregion

        #region Update Settings
        /// <summary>
        /// Raises Files and FileNameSecurity so the view re-queries both rules, then re-reads the
        /// warning from the current results.
        /// </summary>
        private void UpdateFileHeadersSameFile()
        {
            RaisePropertyChanged(() => Files);
            RaisePropertyChanged(() => FileNameSecurity);
            UpdateWarningMessage();
        }
        /// <summary>
        /// If user sets AutoImportConfig to false, we enable AutoImportMeasurements.
        /// If the user sets the AutoImportConfig to true, AutoImportMeasurements should be disabled.
        /// Because they contradict eachother.
        /// </summary>
        private void UpdateAutoImportMeasurementsEnability()
        {
            // Other data types leave the auto-import flags unchanged.
            if(DataType == DataType.Measurements)
            {
                AutoImportMeasurementsEnabled = !_useExistingImportConfig;
            }
        }
        #endregion
    }
}
