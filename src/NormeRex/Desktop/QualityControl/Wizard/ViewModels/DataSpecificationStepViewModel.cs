/*
 * Backs the wizard step where the user picks the quality-control input data: either a folder plus
 * a search pattern, or an explicit list of assay results files. Values are read from the shared
 * wizard context when the step is built and each time it is activated. They are edited through
 * bound properties and through commands that open a folder browser, a file dialog or a macro
 * editor. They are written back to the context only when the user moves on and no validation rule
 * fails. The validation rules registered with the base class check only the fields of the mode
 * that is active. ConfigurationChanged is raised when the folder path, the specific-files mode or
 * the file list changes.
 */
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Tools;
using NormeRex.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Validation;
using NormeRex.QualityControl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Forms = System.Windows.Forms;

namespace NormeRex.Desktop.QualityControl.Wizard.ViewModels
{
    public class DataSpecificationStepViewModel : QualityControlWizardStepViewModelBase
    {
        /// <summary>
        /// Raised on edits to the folder path, the specific-files flag and the file list; search
        /// pattern and folder-mode changes do not raise it.
        /// </summary>
        public event EventHandler ConfigurationChanged;


        private readonly IRootMacroSource _macroSource;

        private readonly TargetPathManager _targetPathManager;

        private bool _isIncludeSpecificFiles;

        private string _searchPattern;

        private string _folderPath;

        private ObservableCollection<string> _files;

        /// <summary>
        /// Stays null until the first selection change or assignment; IsRemoveFileEnabled treats
        /// null as an empty selection.
        /// </summary>
        private List<string> _selectedFiles;

        private int _selectedIndex;

        /// <summary>
        /// Starts true, so a new step is in folder mode until LoadSettings finds saved files.
        /// </summary>
        private bool _isIncludeFolder = true;

        public RelayCommand BrowseCommand { get; }

        public RelayCommand AddFileCommand { get; }

        public RelayCommand FolderMacrosManageCommand { get; }

        public RelayCommand SearchPatternMacrosManageCommand { get; }

        public RelayCommand<IList> SelectionChangedCommand { get; }

        private IRootMacroSource MacroSource => _macroSource;

        private TargetPathManager TargetPathManager => _targetPathManager;

        /// <summary>
        /// Setting true clears the specific-files backing field directly, bypassing its setter, so
        /// ConfigurationChanged is not raised here; setting false leaves the other flag unchanged,
        /// so both flags can end up false.
        /// </summary>
        public bool IsIncludeFolder
        {
            get
            {
                return _isIncludeFolder;
            }
            set
            {
                _isIncludeFolder = value;
                if (value)
                {
                    _isIncludeSpecificFiles = false;
                }
                // Notifies all the inputs tied to the mode, so bindings and rules that read either
                // flag pick up the switch.
                RaiseIncludeOptionsChanged();
            }
        }

        /// <summary>
        /// Mirror of IsIncludeFolder: true clears the folder flag's backing field, and false leaves
        /// it as it was.
        /// </summary>
        public bool IsIncludeSpecificFiles
        {
            get
            {
                return _isIncludeSpecificFiles;
            }
            set
            {
                _isIncludeSpecificFiles = value;
                if (value)
                {
                    _isIncludeFolder = false;
                }
                RaiseIncludeOptionsChanged();
                OnConfigurationChanged();
            }
        }

        public string SearchPattern
        {
            get
            {
                return _searchPattern;
            }
            set
            {
                _searchPattern = value;
                RaisePropertyChanged(() => SearchPattern);
            }
        }

        public string FolderPath
        {
            get
            {
                return _folderPath;
            }
            set
            {
                _folderPath = value;
                RaisePropertyChanged(() => FolderPath);
                OnConfigurationChanged();
            }
        }

        public ObservableCollection<string> Files
        {
            get
            {
                return _files;
            }
            set
            {
                _files = value;
                RaisePropertyChanged(() => Files);
            }
        }

        public List<string> SelectedFiles
        {
            get
            {
                return _selectedFiles;
            }
            set
            {
                _selectedFiles = value;
                RaisePropertyChanged(() => IsRemoveFileEnabled);
                RaisePropertyChanged(() => SelectedFiles);
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged(() => IsRemoveFileEnabled);
                RaisePropertyChanged(() => SelectedIndex);
            }
        }

        /// <summary>
        /// Computed from the current selection: null or empty gives false, so removal is disabled
        /// until a list selection is reported.
        /// </summary>
        public bool IsRemoveFileEnabled
        {
            get
            {
                if (_selectedFiles != null)
                {
                    return _selectedFiles.Count != 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Services are resolved before AddValidationRules and LoadSettings, which depend on them;
        /// the setters LoadSettings calls raise ConfigurationChanged before any handler can be
        /// attached.
        /// </summary>
        public DataSpecificationStepViewModel(IDependencyContainer container)
            : base(container)
        {
            _macroSource = base.Container.Resolve<IRootMacroSource>();
            _targetPathManager = base.Container.Resolve<TargetPathManager>();
            base.IsNextButtonAvailable = true;
            AddValidationRules();
            LoadSettings();
            BrowseCommand = new RelayCommand(BrowseFolder);
            AddFileCommand = new RelayCommand(AddFiles);
            FolderMacrosManageCommand = new RelayCommand(FolderMacrosManageCommandExecute);
            SearchPatternMacrosManageCommand = new RelayCommand(SearchPatternMacrosManageCommandExecute);
            SelectionChangedCommand = new RelayCommand<IList>(SelectionChanged);
        }

        private void BrowseFolder()
        {
            // Opens at the saved folder, or at the assay results folder when FolderPath is null or
            // empty.
            Forms.FolderBrowserDialog folderBrowserDialog = new Forms.FolderBrowserDialog
            {
                ShowNewFolderButton = true,
                SelectedPath = (string.IsNullOrEmpty(FolderPath) ? AssayData.ResultsFolderPath : FolderPath)
            };
            Forms.FolderBrowserDialog folderBrowserDialog2 = folderBrowserDialog;
            if (folderBrowserDialog2.ShowDialog() == Forms.DialogResult.OK)
            {
                // Assigning through the property raises change notification and
                // ConfigurationChanged; a cancelled dialog leaves the path as it was.
                FolderPath = folderBrowserDialog2.SelectedPath;
            }
        }

        private void AddFiles()
        {
            // Directory.Exists is false for null, empty or macro-containing paths, so those fall
            // back to the results folder; an existing folder is expanded to its full path.
            string initialPath = ((!Directory.Exists(FolderPath)) ? AssayData.ResultsFolderPath : new DirectoryInfo(FolderPath).FullName);
            string[] array = default(string[]);
            // The filter limits the dialog to *.assay-results files; the chosen paths come back in
            // array only on success.
            if (FileDialog.TryOpenFile(initialPath, out array, null, "Assay results files (*.assay-results)|*.assay-results", string.Empty))
            {
                string[] array2 = array;
                foreach (string files in array2)
                {
                    // Each path goes through AddFileToList, which skips paths already listed.
                    AddFileToList(files);
                }
            }
        }

        public void FolderMacrosManageCommandExecute()
        {
            IMacroEditor service = Container.Resolve<IMacroEditor>();
            // The editor opens with the current FolderPath as its text; path macros are offered
            // here, while the search-pattern editor uses the common context.
            MacroEditorConfiguration configuration = new MacroEditorConfiguration("Edit Folder", "Please specify the folder path using text and/or macros.", FolderPath, false, false);
            IMacroBundle macros = MacroSource.GetMacros(KnownMacroContexts.GetPathMacroContext());
            MacroEditorResult macroEditorResult = service.ShowDialog(configuration, macros);
            if (macroEditorResult.Success)
            {
                // The edited text, macros included, replaces the path as-is; unresolved macros are
                // later exempt from the folder-existence rule.
                FolderPath = macroEditorResult.ArgumentsString;
            }
        }

        public void SearchPatternMacrosManageCommandExecute()
        {
            IMacroEditor service = Container.Resolve<IMacroEditor>();
            MacroEditorConfiguration configuration = new MacroEditorConfiguration("Edit Search", "Please specify the search pattern using text and/or macros.", SearchPattern, false, false);
            MacroEditorResult macroEditorResult = service.ShowDialog(configuration, MacroSource.GetMacros(KnownMacroContexts.GetCommonMacroContext()));
            if (macroEditorResult.Success)
            {
                SearchPattern = macroEditorResult.ArgumentsString;
            }
        }

        /// <summary>
        /// Rebuilds the selection from the view's selected items each time. A null argument leaves
        /// an empty list and returns before any change notification is raised.
        /// </summary>
        private void SelectionChanged(IList selectedItems)
        {
            _selectedFiles = new List<string>();
            if (selectedItems == null)
            {
                return;
            }
            foreach (object item in selectedItems)
            {
                _selectedFiles.Add((string)item);
            }
            RaisePropertyChanged(() => IsRemoveFileEnabled);
            RaisePropertyChanged(() => SelectedFiles);
        }

        /// <summary>
        /// Each saved folder or search value replaces the current one only when it is non-empty, so
        /// earlier values survive a reload. Example: settings with a folder and two File entries
        /// set FolderPath, switch to specific-files mode, which clears the folder flag, and fill
        /// Files with the two paths. When Files is null or has no entries, the list is emptied and
        /// folder mode is turned on.
        /// </summary>
        private void LoadSettings()
        {
            QualityControlFiles files = _context.Settings.Files;
            string value;
            if (files != null)
            {
                value = files.Folder;
                if (!string.IsNullOrEmpty(value))
                {
                    FolderPath = _context.Settings.Files.Folder;
                }
                QualityControlFiles files2 = _context.Settings.Files;
                value = ((files2 == null) ? "" : files2.Search);
                if (!string.IsNullOrEmpty(value))
                {
                    SearchPattern = _context.Settings.Files.Search;
                }
                if (_context.Settings.Files != null && _context.Settings.Files.File != null && _context.Settings.Files.File.Any())
                {
                    IsIncludeSpecificFiles = true;
                    Files = new ObservableCollection<string>(_context.Settings.Files.File.Select(file => file.Path));
                    // Returning here keeps the code below from emptying the list just loaded and
                    // switching back to folder mode.
                    return;
                }
            }
            Files = new ObservableCollection<string>();
            IsIncludeFolder = true;
        }

        /// <summary>
        /// Rules are keyed by property expression, so errors are reported against FolderPath,
        /// SearchPattern or Files.
        /// </summary>
        private void AddValidationRules()
        {
            base.AddRule(() => FolderPath, CreateFolderPathRules());
            base.AddRule(() => SearchPattern, CreateSearchPatternRules());
            base.AddRule(() => Files, CreateFilesRules());
        }

        /// <summary>
        /// Both rules pass whenever folder mode is off; the existence rule also passes while the
        /// path holds macros, since such a path cannot be checked on disk yet.
        /// </summary>
        private IValidationRule[] CreateFolderPathRules()
        {
            IValidationRule[] array = new IValidationRule[2];
            array[0] = new ValidationRule(() => IsFolderPathProvided(), () => "- Please provide a valid path to a folder.");
            array[1] = new ValidationRule(() => FolderExists(), () => "- Specified folder does not exist. Please provide a valid path.");
            return array;
        }

        private IValidationRule[] CreateSearchPatternRules()
        {
            IValidationRule[] array = new IValidationRule[1];
            array[0] = new ValidationRule(() => IsSearchPatternProvided(), () => "* Search pattern is empty. Please provide valid search pattern.");
            return array;
        }

        private IValidationRule[] CreateFilesRules()
        {
            IValidationRule[] array = new IValidationRule[1];
            // The message is built lazily by GetFilesError, which runs ValidateFiles again to get
            // the current reason.
            array[0] = new ValidationRule(() => AreFilesValid(), () => GetFilesError());
            return array;
        }

        /// <summary>
        /// Returns an empty string when the list is valid and a message otherwise. An exception is
        /// logged and returned as a message instead of escaping from validation.
        /// </summary>
        private string ValidateFiles(IEnumerable<string> files)
        {
            try
            {
                string[] array = files.ToArray();
                if (!array.Any())
                {
                    return "Files list is empty, please provide valid paths to files.";
                }
                // Every file is compared with the first file's extension using ordinal,
                // case-sensitive string inequality. Example: "a.assay-results" and "b.xml" fail,
                // and so do "a.assay-results" and "b.ASSAY-RESULTS".
                string extension = Path.GetExtension(array.FirstOrDefault());
                if (array.Any((string file) => Path.GetExtension(file) != extension))
                {
                    return "All files must be of the same format.";
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                Logger.Error("An error occurred while validating files list.", ex);
                return "An error occurred while validating files list." + ex.Message;
            }
        }

        /// <summary>
        /// Contains compares exact strings, so the same path in different letter case is added
        /// twice.
        /// </summary>
        private void AddFileToList(string filePath)
        {
            if (!Files.Contains(filePath))
            {
                Files.Add(filePath);
                // Selects the newly appended entry; the setter also refreshes IsRemoveFileEnabled.
                SelectedIndex = Files.Count - 1;
                RaisePropertyChanged(() => IsIncludeSpecificFiles);
                RaisePropertyChanged(() => Files);
                RaisePropertyChanged(() => IsRemoveFileEnabled);
                OnConfigurationChanged();
            }
        }

        /// <summary>
        /// Does nothing without a selection. Every occurrence of each selected path is removed, and
        /// the selection list itself is not cleared afterwards.
        /// </summary>
        public void RemoveFileFromList()
        {
            if (!IsRemoveFileEnabled)
            {
                return;
            }
            // The index is captured before removal so the selection can stay near where it was.
            int selectedIndex = SelectedIndex;
            using (List<string>.Enumerator enumerator = _selectedFiles.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string selectedFile = enumerator.Current;
                    Files.RemoveAll((string file) => file.Equals(selectedFile));
                }
            }
            if (Files.Count > 0)
            {
                // Clamps to the new last entry. Example: five files with index 4, two removed,
                // leave three files and index 2. An emptied list keeps the old index.
                SelectedIndex = ((selectedIndex >= Files.Count) ? (Files.Count - 1) : selectedIndex);
            }
            RaisePropertyChanged(() => IsIncludeSpecificFiles);
            RaisePropertyChanged(() => Files);
            RaisePropertyChanged(() => IsRemoveFileEnabled);
            OnConfigurationChanged();
        }

        /// <summary>
        /// With errors present, the base class's combined Error text is shown and the step does not
        /// advance.
        /// </summary>
        protected override void DoMoveNext()
        {
            if (HasErrors)
            {
                MessageBoxManager.Show("Please fix the following errors and try again:\r\n\r\n" + Error, "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Error, null);
            }
            else
            {
                // The file array is stored only in specific-files mode and set to null otherwise,
                // so a stale list is not kept.
                _context.Settings.Files.File = (IsIncludeSpecificFiles ? Files.Select((string file) => new QualityControlFile
                {
                    Path = file
                }).ToArray() : null);
                if (IsIncludeFolder)
                {
                    _context.Settings.Files.Folder = FolderPath;
                    _context.Settings.Files.Search = SearchPattern;
                }
                else
                {
                    // Outside folder mode, folder and search are stored as empty strings; if both
                    // flags are false, no input source is saved.
                    _context.Settings.Files.Folder = "";
                    _context.Settings.Files.Search = "";
                }
                // Expressions count as supported only when every measurement supports them; All
                // returns true for an empty set. The check is skipped when IsOpenedFromMAA is set,
                // which keeps the existing context value.
                if (!_context.IsOpenedFromMAA)
                {
                    IQualityMeasurementProvider service = Container.Resolve<IQualityMeasurementProvider>();
                    _context.IsExpressionSupported = service.GetMeasurements(_context.Settings).All((IQualityMeasurement measurement) => measurement.IsExpressionSupported);
                }
                base.RaiseNavigatingTo(new ObservationStepViewModel(base.Container));
            }
        }

        /// <summary>
        /// Reloads from the context so that returning to this step shows what was last saved.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            LoadSettings();
        }

        private void RaiseIncludeOptionsChanged()
        {
            RaisePropertyChanged(() => IsIncludeSpecificFiles);
            RaisePropertyChanged(() => IsIncludeFolder);
            RaisePropertyChanged(() => SearchPattern);
            RaisePropertyChanged(() => FolderPath);
            RaisePropertyChanged(() => Files);
        }

        private void OnConfigurationChanged()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            EventHandler configurationChanged = this.ConfigurationChanged;
            if (configurationChanged != null)
            {
                configurationChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This check and the two after it pass automatically when the mode they belong to is
        /// inactive, so only the chosen mode's inputs can block moving on.
        /// </summary>
        private bool IsFolderPathProvided()
        {
            if (IsIncludeFolder)
            {
                return !string.IsNullOrEmpty(FolderPath);
            }
            return true;
        }

        private bool FolderExists()
        {
            if (IsIncludeFolder && !TargetPathManager.ContainsMacros(FolderPath))
            {
                return Directory.Exists(FolderPath);
            }
            return true;
        }

        private bool IsSearchPatternProvided()
        {
            if (IsIncludeFolder)
            {
                return !string.IsNullOrEmpty(SearchPattern);
            }
            return true;
        }

        private bool AreFilesValid()
        {
            if (IsIncludeSpecificFiles)
            {
                return string.IsNullOrEmpty(ValidateFiles(_files));
            }
            return true;
        }

        private string GetFilesError()
        {
            // The prefix matches the search-pattern message; an empty list yields the list-empty
            // text here.
            return "* " + ValidateFiles(_files);
        }
    }
}
