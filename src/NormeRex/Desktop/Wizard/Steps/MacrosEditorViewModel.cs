/*
 * Prepares data for a bindable macro editor. The constructor starts from the shared export macro
 * dictionary and adds folder-path or text-editor macros depending on FolderSavePath. It then adds
 * any caller-supplied pairs. The properties raise change notifications for the view. MtaTextEditor
 * mode turns the header off and multi-line editing on.
 */
using System.Threading;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using NormeRex.Common;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class MacrosEditorViewModel : ViewModelBase
    {
        string macrosHeader;
        string valueHeader;
        bool showHeader;
        bool isMultiLine;
        /// <summary>
        /// Maps macro name to value; filled only in the constructor and handed out as
        /// MacrosCollection.
        /// </summary>
        readonly Dictionary<string, string> macros;

        string argumentsString;
        string argumentsHeader;

        public MacrosEditorViewModel(string header, FolderSavePath folderSavePath, IEnumerable<KeyValuePair<string, string>> additionalMacros = null)
        {
            this.MacrosHeader = "Macro";
            this.ValueHeader = "Current Value";
            this.ArgumentsHeader = header;

            // ClearCachedData makes the current culture re-read system settings before the macro
            // values are built.
            Thread.CurrentThread.CurrentCulture.ClearCachedData();
            macros = NormeRex.Desktop.Shared.MacrosManager.GetExportMacrosCollection(false);

            // ShowHeader and IsMultiLine are always opposites: MtaTextEditor gives no header and
            // multi-line input, and every other value gives the reverse.
            ShowHeader = folderSavePath != FolderSavePath.MtaTextEditor;

            IsMultiLine = folderSavePath == FolderSavePath.MtaTextEditor;

            switch (folderSavePath)
            {
                case FolderSavePath.Results:
                    var res = NormeRex.Desktop.Shared.MacrosManager.GetResultsFolderPathMacro(false);
                    // Indexer assignment replaces an existing entry with the same key instead of
                    // throwing, unlike the Add used for additional macros.
                    macros[res.Key] = res.Value;
                    break;
                case FolderSavePath.Reports:
                    var repo = NormeRex.Desktop.Shared.MacrosManager.GetReportsFolderPathMacro(false);
                    macros[repo.Key] = repo.Value;
                    break;
                case FolderSavePath.MtaTextEditor:
                    macros.AddRange(NormeRex.Desktop.Shared.MacrosManager.GetMtaTextMacros(false));
                    break;
                case FolderSavePath.None:
                    break;
            }

            // Additional macros are added last, so Dictionary.Add throws ArgumentException if a
            // caller passes a name already present, for example one of the export or folder
            // macros.
            if (additionalMacros != null)
            {
                foreach(var ped in additionalMacros)
                {
                    macros.Add(ped.Key, ped.Value);
                }
            }
        }

        #region Properties

        public string MacrosHeader
        {
            get
            {
                return macrosHeader;
            }

            set
            {
                macrosHeader = value;
                this.RaisePropertyChanged(() => MacrosHeader);
            }
        }

        public string ValueHeader
        {
            get
            {
                return valueHeader;
            }

            set
            {
                valueHeader = value;
                this.RaisePropertyChanged(() => ValueHeader);
            }
        }

        public bool ShowHeader
        {
            get
            {
                return showHeader;
            }

            set
            {
                showHeader = value;
                this.RaisePropertyChanged(() => ShowHeader);
            }
        }

        public bool IsMultiLine
        {
            get
            {
                return isMultiLine;
            }

            set
            {
                isMultiLine = value;
                this.RaisePropertyChanged(() => IsMultiLine);
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so the view sees it in its final state after
        /// construction.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> MacrosCollection
        {
            get { return macros; }
        }

        public string ArgumentsString
        {
            get
            {
                return argumentsString;
            }

            set
            {
                // Only this setter skips the notification when the value is unchanged; the other
                // setters always raise PropertyChanged.
                if (argumentsString == value) return;
                argumentsString = value;
                this.RaisePropertyChanged(() => ArgumentsString);
            }
        }

        /// <summary>
        /// Initialised from the constructor's header argument, while MacrosHeader and ValueHeader
        /// get fixed labels.
        /// </summary>
        public string ArgumentsHeader
        {
            get
            {
                return argumentsHeader;
            }

            set
            {
                argumentsHeader = value;
                this.RaisePropertyChanged(() => ArgumentsHeader);
            }
        }
        #endregion
    }
}
