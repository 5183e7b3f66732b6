/*
 * Lets the user set a target folder and filename by typing, browsing for the folder, or composing
 * either value in the macro editor. Init first passes isExport to the base Init, then applies the
 * defaults. The constructor registers one validation rule each for Folder and Filename. Each rule
 * calls TargetPathManager with the same macro list the editor offers and returns an empty string
 * on success or a message on failure.
 */
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Dialogs;
using NormeRex.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class FilePathMacroSelectionViewModel : TemplatedPathSelectionViewModel
    {
        /// <summary>
        /// Resolved once in the constructor and used only by the validation rules.
        /// </summary>
        private readonly TargetPathManager m_targetPathManager;

        private string m_folder;
        private string m_filename;
        private bool m_isAnyFolder;

        private readonly RelayCommand m_browseFolderCommand;
        private readonly RelayCommand m_folderMacrosCommand;
        private readonly RelayCommand m_filenameMacrosCommand;

        public FilePathMacroSelectionViewModel(IDependencyContainer container) : base(container)
        {
            m_targetPathManager = Container.Resolve<TargetPathManager>();

            m_browseFolderCommand = new RelayCommand(BrowseFolderCommandExecute);
            m_folderMacrosCommand = new RelayCommand(FolderMacrosManageCommandExecute);
            m_filenameMacrosCommand = new RelayCommand(FilenameMacrosManageCommandExecute);

            // The rules are registered at construction, so they apply from the first value set by
            // Init.
            AddValidations();
        }

        private TargetPathManager TargetPathManager => m_targetPathManager;

        public string Folder
        {
            get => m_folder;
            set
            {
                // No equality check is made, so every assignment raises a notification, even when
                // the value is unchanged.
                m_folder = value;
                RaisePropertyChanged(() => Folder);
            }
        }

        public string Filename
        {
            get => m_filename;
            set
            {
                m_filename = value;
                RaisePropertyChanged(() => Filename);
            }
        }

        public bool IsAnyFolder
        {
            get => m_isAnyFolder;
            set
            {
                m_isAnyFolder = value;
                RaisePropertyChanged(() => IsAnyFolder);
            }
        }

        public RelayCommand BrowseFolderCommand => m_browseFolderCommand;

        public RelayCommand FolderMacrosManageCommand => m_folderMacrosCommand;

        public RelayCommand FilenameMacrosManageCommand => m_filenameMacrosCommand;

        public void Init(bool isAnyFolder, string defaultFolder, string defaultFilename, bool isExport)
        {
            // The base Init runs before the properties are set, so each property change happens
            // after the base state is ready.
            Init(isExport);
            IsAnyFolder = isAnyFolder;
            Folder = defaultFolder;
            Filename = defaultFilename;
        }

        public void BrowseFolderCommandExecute()
        {
            // The dialog opens at the current Folder. If it is cancelled, Folder is left
            // unchanged.
            var folderBrowserDialog = new FolderBrowserDialog { SelectedPath = Folder };

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                Folder = folderBrowserDialog.SelectedPath;
        }

        public void FolderMacrosManageCommandExecute()
        {
            var macroEditor = Container.Resolve<IMacroEditor>();

            // The current Folder text is the editor's starting value.
            var editorConfiguration = new MacroEditorConfiguration("Edit Folder", "Please specify the folder using text and/or macros.", Folder, false, false);

            // Uses the same macro list that the Folder validation rule checks against, so anything
            // the editor offers passes that check.
            MacroEditorResult result = macroEditor.ShowDialog(editorConfiguration, GetFolderMacros());

            // The editor's ArgumentsString replaces Folder only on success. Otherwise the old text
            // is kept.
            if (result.Success)
                Folder = result.ArgumentsString;
        }

        public void FilenameMacrosManageCommandExecute()
        {
            var macroEditor = Container.Resolve<IMacroEditor>();

            var editorConfiguration = new MacroEditorConfiguration("Edit Filename", "Please specify the filename using text and/or macros.", Filename, false, false);

            // Uses the same macro list as the Filename validation rule, so the editor and the
            // validator agree.
            MacroEditorResult result = macroEditor.ShowDialog(editorConfiguration, GetFileNameMacros());

            if (result.Success)
                Filename = result.ArgumentsString;
        }

        private void AddValidations()
        {
            // A TargetPathException message is shown to the user as is. Any other exception is
            // logged as a warning and replaced by a generic message, so validation never throws.
            AddRule<string>(() => Folder, new List<Func<string>> { () =>
            {
                try
                {
                    TargetPathManager.ValidateTargetFolder(Folder, GetFolderMacros());
                    return string.Empty;
                }
                catch (TargetPathException ex)
                {
                    return ex.Message;
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to validate destination folder.", ex);
                    return "Folder path validation failed.";
                }
            } });

            // Same pattern as the Folder rule, using the filename check and the filename macros.
            AddRule<string>(() => Filename, new List<Func<string>> { () =>
            {
                try
                {
                    TargetPathManager.ValidateTargetFileName(Filename, GetFileNameMacros());
                    return string.Empty;
                }
                catch (TargetPathException ex)
                {
                    return ex.Message;
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to validate destination filename.", ex);
                    return "Filename validation failed.";
                }
            } });
        }
    }
}
