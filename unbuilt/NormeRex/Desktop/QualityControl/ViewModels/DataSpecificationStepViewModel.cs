/*
 * Backs the wizard step where the user picks input data in one of two mutually exclusive modes: a
 * folder plus a search pattern, or an explicit list of files. The constructor registers validation
 * rules and loads any folder, pattern and file list already held in the shared wizard context
 * settings. It also wires the Next and selection commands, and OnActivated reloads from those
 * settings each time the step is shown. The view feeds list selections through
 * SelectionChangedCommand into selectedFiles, which RemoveFileFromList uses to edit Files. On
 * Next, validation errors block navigation; otherwise the chosen mode is written back to the
 * settings, with the other mode's values cleared, before moving to the observation step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.QualityControl.ViewModels;

namespace NormeRex.Desktop.QualityControl.ViewModels
{
    public class DataSpecificationStepViewModel : QualityControlWizardStepViewModelBase
    {
        /// <summary>
        /// Mode flags: the setters below set at most one of them to true, but setting one to false
        /// does not turn the other on, so both can be false.
        /// </summary>
        private bool includeSpecificFiles;
        private bool isIncludeFolder = true;
        private string searchPattern;
        private string folderPath;
        private ObservableCollection<string> files;
        /// <summary>
        /// Filled directly by SelectionChangedCommand, bypassing the SelectedFiles setter; it stays
        /// null until the first selection change, and IsRemoveFileEnabled treats null as nothing
        /// selected.
        /// </summary>
        private List<string> selectedFiles;
        private int selectedIndex;

        public bool IsIncludeFolder
        {
            get { return this.isIncludeFolder; }
            set
            {
                this.isIncludeFolder = value;

                // Writes the other flag's backing field rather than its property, so the two
                // setters never call each other; UpdateProperties then notifies both.
                if(value)
                {
                    this.includeSpecificFiles = false;
                }

                // Refreshes every bound input because switching mode changes which of them the
                // validation rules check.
                this.UpdateProperties();
            }
        }

        public bool IsIncludeSpecificFiles
        {
            get { return this.includeSpecificFiles; }
            set
            {
                this.includeSpecificFiles = value;

                if(value)
                {
                    this.isIncludeFolder = false;
                }

                this.UpdateProperties();
                // Listeners hear about the change only after the bindings have been refreshed.
                this.OnConfigurationChanged();
            }
        }

        public string SearchPattern
        {
            get { return this.searchPattern; }
            set
            {
                this.searchPattern = value;
                this.RaisePropertyChanged(() => this.SearchPattern);
            }
        }

        public string FolderPath
        {
            get { return this.folderPath; }
            set
            {
                this.folderPath = value;
                this.RaisePropertyChanged(() => this.FolderPath);
                this.OnConfigurationChanged();
            }
        }

        public ObservableCollection<string> Files
        {
            get => this.files;
            set
            {
                this.files = value;
                this.RaisePropertyChanged(() => this.Files);
            }
        }

        public List<string> SelectedFiles
        {
            get => this.selectedFiles;
            set
            {
                this.selectedFiles = value;
                this.RaisePropertyChanged(() => this.IsRemoveFileEnabled);
                this.RaisePropertyChanged(() => this.SelectedFiles);
            }
        }

        public int SelectedIndex
        {
            get => this.selectedIndex;
            set
            {
                this.selectedIndex = value;
                this.RaisePropertyChanged(() => this.IsRemoveFileEnabled);
                this.RaisePropertyChanged(() => this.SelectedIndex);
            }
        }

        /// <summary>
        /// Drives the Remove action: true only when at least one file is selected.
        /// </summary>
        public bool IsRemoveFileEnabled => this.SelectedFiles != null && this.SelectedFiles.Count != 0;

        public RelayCommand<IList> SelectionChangedCommand { get; private set; }

        /// <summary>
        /// Raised when specific-files mode is set, when the folder path changes, and when a file is
        /// added or removed.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        private void OnConfigurationChanged()
        {
            this.ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateProperties()
        {
            this.RaisePropertyChanged(() => this.IsIncludeSpecificFiles);
            this.RaisePropertyChanged(() => this.IsIncludeFolder);
            this.RaisePropertyChanged(() => this.SearchPattern);
            this.RaisePropertyChanged(() => this.FolderPath);
            this.RaisePropertyChanged(() => this.Files);
        }

        public DataSpecificationStepViewModel(QualityControlWizardContext context)
            : base(context)
        {
            // The check runs after the base constructor has already been handed the context.
            if(context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            this.IsNextButtonAvailable = true;
            this.NextCommand = new RelayCommand(() =>
                {
                    // HasErrors and Error come from the base validation; any failing rule keeps
                    // the user on this step and shows the collected messages.
                    if(this.HasErrors)
                    {
                        var result =
                            MessageBox.Show(
                                "Please fix the following errors and try again:\r\n\r\n" + this.Error,
                                "Quality Control Wizard",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                        return;
                    }

                    // In folder mode the File array becomes null; in specific-files mode each path
                    // becomes a QualityControlFilesFile entry. If both flags are false, File,
                    // Folder and Search all end up null.
                    this._context.Settings.Files.File = this.IsIncludeSpecificFiles ? this.Files
                        .Select(x => new QualityControlFilesFile { Path = x }).ToArray() : null;
                    if(this.IsIncludeFolder)
                    {
                        this._context.Settings.Files.Folder = this.FolderPath;
                        this._context.Settings.Files.Search = this.SearchPattern;
                    }
                    else
                    {
                        this._context.Settings.Files.Folder = null;
                        this._context.Settings.Files.Search = null;
                    }

                    // The MTA flag is derived from the results file list built from the settings
                    // just written, so this must run after them; when IsOpenedFromMAA is true the
                    // flag is left as it was.
                    if(!this._context.IsOpenedFromMAA)
                    {
                        this._context.IsInMTAMode =
                            MTAEvaluatorHelper.GetIsMTACompatible(
                                this._context.Settings.GetResultsFileList());
                    }

                    this.RaiseNavigatingTo(new ObservationStepViewModel(this._context));
                });

            // Rules are set up first; the folder and pattern are then copied from the settings
            // only when non-empty, so an empty saved value leaves the field at null.
            this.SetupValidationRules();
            if(!string.IsNullOrEmpty(this._context.Settings.Files.Folder))
            {
                this.FolderPath = this._context.Settings.Files.Folder;
            }

            if(!string.IsNullOrEmpty(this._context.Settings.Files.Search))
            {
                this.SearchPattern = this._context.Settings.Files.Search;
            }

            // Chooses the initial mode from whether the settings already hold any files; it may
            // overwrite the mode flags and repeats the folder and pattern copy above.
            this.SetupFilesList();

            this.SelectionChangedCommand =
                new RelayCommand<IList>(
                    x =>
                    {
                        // A fresh list is created on every change, so the selection is replaced
                        // rather than merged; a null argument leaves it empty and returns without
                        // notifying.
                        this.selectedFiles = new List<string>();

                        if(x == null)
                        {
                            return;
                        }

                        // The foreach casts each item to string, so the bound selection must hold
                        // strings.
                        foreach(string selectedFile in x)
                        {
                            this.selectedFiles.Add(selectedFile);
                        }

                        this.RaisePropertyChanged(() => this.IsRemoveFileEnabled);
                        this.RaisePropertyChanged(() => this.SelectedFiles);
                    });
        }

        private void SetupFilesList()
        {
            // Any non-empty File array selects specific-files mode, and Files is rebuilt from its
            // paths, dropping list edits not yet written back by Next.
            if(this._context.Settings.Files != null && this._context.Settings.Files.File != null
                && this._context.Settings.Files.File.Any())
            {
                this.IsIncludeSpecificFiles = true;
                this.Files =
                    new ObservableCollection<string>(
                        this._context.Settings.Files.File.Select(x => x.Path));
            }
            else
            {
                // Without saved files the list is emptied and folder mode is chosen, which also
                // clears the specific-files flag.
                this.Files = new ObservableCollection<string>();

                this.IsIncludeFolder = true;

                if(!string.IsNullOrEmpty(this._context.Settings?.Files?.Folder))
                {
                    this.FolderPath = this._context.Settings.Files.Folder;
                }

                if(!string.IsNullOrEmpty(this._context.Settings?.Files?.Search))
                {
                    this.SearchPattern = this._context.Settings.Files.Search;
                }
            }
        }

        private void SetupValidationRules()
        {
            // Each rule pairs a check that must return true with a message builder used when the
            // check fails.
            var folderPathRules = new List<KeyValuePair<Func<bool>, Func<string>>>
                                      {
                                          new KeyValuePair<Func<bool>, Func<string>>(
                                              () =>
                                              {
                                                  // Both folder checks pass automatically outside
                                                  // folder mode, so a leftover path never blocks Next
                                                  // there.
                                                  if(this.IsIncludeFolder)
                                                  {
                                                      return !string.IsNullOrEmpty(this.FolderPath);
                                                  }

                                                  return true; // No validation is needed
                                              },
                                              () => "* Please provide a valid path to a folder."),
                                          new KeyValuePair<Func<bool>, Func<string>>(
                                              () =>
                                              {
                                                  if(this.IsIncludeFolder)
                                                  {
                                                      // Directory.Exists returns false for a null or empty
                                                      // path, so an empty path fails both folder rules.
                                                      return Directory.Exists(this.FolderPath);
                                                  }

                                                  return true; // No validation is needed
                                              },
                                              () =>
                                              "* Specified folder does not exist. Please provide a valid path.")
                                      };
            base.AddRule(() => this.FolderPath, folderPathRules);

            var searchPatternRules = new List<KeyValuePair<Func<bool>, Func<string>>>
                                         {
                                             new KeyValuePair<Func<bool>, Func<string>>(
                                                 () =>
                                                 {
                                                     if(this.IsIncludeFolder)
                                                     {
                                                         return
                                                             !string.IsNullOrEmpty(this.SearchPattern);
                                                     }

                                                     return true; // No validation is needed
                                                 },
                                                 () =>
                                                 "* Search pattern is empty. Please provide valid search pattern.")
                                         };
            base.AddRule(() => this.SearchPattern, searchPatternRules);

            var fileListRules = new List<KeyValuePair<Func<bool>, Func<string>>>
                                    {
                                        new KeyValuePair<Func<bool>, Func<string>>(
                                            () =>
                                            {
                                                // The check and the message both call
                                                // ValidateFilesList; an empty result means the list
                                                // passed, and otherwise the same text is shown after
                                                // a leading asterisk.
                                                if(this.IsIncludeSpecificFiles)
                                                {
                                                    return
                                                        string.IsNullOrEmpty(
                                                            this.ValidateFilesList(
                                                                this.Files)); // no errors
                                                }

                                                return true; // No validation is needed
                                            },
                                            () => $"* {this.ValidateFilesList(this.Files)}")
                                    };

            base.AddRule(() => this.Files, fileListRules);
        }

        /// <summary>
        /// Validates the files list.
        /// </summary>
        /// <param name="filesList">The files list.</param>
        /// <returns></returns>
        private string ValidateFilesList(IEnumerable<string> filesList)
        {
            try
            {
                // Materialised once so the emptiness check and the extension comparisons walk the
                // same snapshot.
                var files = filesList.ToArray();
                if(!files.Any()) // The collection is empty
                {
                    return "Files list is empty, please provide valid paths to files.";
                }

                // Get the ext of the first file
                var ext = Path.GetExtension(files.FirstOrDefault());

                // Extensions are compared against the first file's with case-sensitive ordinal
                // Equals. So a.csv and b.csv pass, while a.csv with b.CSV or with b.xml is
                // rejected. Files without an extension all yield an empty string and match each
                // other.
                if(files.Any(x => !Path.GetExtension(x).Equals(ext)))
                {
                    return "All files must be of the same format.";
                }

                return string.Empty; // No errors
            }
            catch(Exception ex)
            {
                // Any exception, such as a null list, is logged and turned into a message, so the
                // validation rule fails instead of throwing.
                Logger.Write.Error("An error occurred while validating files list.", ex);
                return "An error occurred while validating files list." + ex.Message;
            }
        }

        public void AddFileToList(string path)
        {
            // Duplicates are ignored with no notification or change event.
            if(this.Files.Contains(path))
            {
                return; // Already in the list so leave it alone
            }

            this.Files.Add(path);
            // Selects the newly appended entry: with two files already present, the new one lands
            // at index 2.
            this.SelectedIndex = this.Files.Count - 1;

            this.RaisePropertyChanged(() => this.IsIncludeSpecificFiles);
            this.RaisePropertyChanged(() => this.Files);
            this.RaisePropertyChanged(() => this.IsRemoveFileEnabled);
            this.OnConfigurationChanged();
        }

        public void RemoveFileFromList()
        {
            if(!this.IsRemoveFileEnabled)
            {
                return;
            }

            var oldIndex = this.SelectedIndex;
            // Works on the list gathered by SelectionChangedCommand; SelectedIndex is saved first
            // so the selection can stay near where it was.
            foreach(var selectedFile in this.selectedFiles)
            {
                // Every entry equal to a selected path is removed, so repeated paths all disappear
                // together.
                this.Files.RemoveAll(x => x.Equals(selectedFile));
            }

            if(this.Files.Count > 0)
            {
                // Clamps the old index to the new end: with old index 3 and two files left, index
                // 1 is selected. An emptied list leaves SelectedIndex unchanged.
                this.SelectedIndex = oldIndex >= this.Files.Count ? this.Files.Count - 1 : oldIndex;
            }

            this.RaisePropertyChanged(() => this.IsIncludeSpecificFiles);
            this.RaisePropertyChanged(() => this.Files);
            this.RaisePropertyChanged(() => this.IsRemoveFileEnabled);
            this.OnConfigurationChanged();
        }

        public override void OnActivated()
        {
            base.OnActivated();
            // Rebuilds the list and mode from the context settings each time the step becomes
            // active, so the values written by Next on an earlier visit are shown again.
            SetupFilesList();
        }
    }
}
