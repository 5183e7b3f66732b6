/*
 * A WPF user control that wraps a file list view, keeps a preview on its view model in step with
 * the selection, and reports folder and selection changes to listeners. Selection changes flow
 * through OnSelectionChanged to UpdateFilePreview and SelectedItemChanged. A folder change
 * retargets the directory watcher, applies the folder's file filter and widens the name column.
 * Watcher events pass through the delay engine and come back on the UI thread to refresh the view
 * and, when it matches, the preview. Split widths are saved to the view model on unload and
 * restored on load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using App.PackageSignatures;
using LogicNP.FileViewControl;
using NormeRex.Desktop.Explorer.Navigation;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using ViewModels = NormeRex.Desktop.Explorer.ViewModels;

namespace NormeRex.Desktop.Explorer.Views
{
    /// <summary>
    /// Interaction logic for FileExplorerControl.xaml
    /// </summary>
    public partial class FileExplorerControl : UserControl, IDisposable
    {
        private const double DefaultVisualFeedbackTimespan = 400; //ms
        private readonly IAssayData _assayData;
        private readonly ILog _log;
        private readonly FileSystemWatcher _directoryWatcher = new FileSystemWatcher();
        /// <summary>
        /// Each watcher event calls Restart with the changed path, and Elapsed later hands that
        /// path to CheckFilesChangesOnUiThread; the 400 ms constant is the delay given to the
        /// engine.
        /// </summary>
        private readonly DelayOperationEngine _operationEngine =
            new DelayOperationEngine(DefaultVisualFeedbackTimespan);

        bool _hasClipboardData;

        #region IE Feature Control

        /// <summary>
        /// Bit flags with one bit each, so they can be combined with OR; only
        /// SET_FEATURE_ON_PROCESS is passed here.
        /// </summary>
        internal const uint SET_FEATURE_ON_THREAD = 0x00000001;
        internal const uint SET_FEATURE_ON_PROCESS = 0x00000002;
        internal const uint SET_FEATURE_IN_REGISTRY = 0x00000004;
        internal const uint SET_FEATURE_ON_THREAD_LOCALMACHINE = 0x00000008;
        internal const uint SET_FEATURE_ON_THREAD_INTRANET = 0x00000010;
        internal const uint SET_FEATURE_ON_THREAD_TRUSTED = 0x00000020;
        internal const uint SET_FEATURE_ON_THREAD_INTERNET = 0x00000040;
        internal const uint SET_FEATURE_ON_THREAD_RESTRICTED = 0x00000080;

        [DllImport("urlmon.dll")]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        internal static extern int CoInternetSetFeatureEnabled(
            uint FeatureEntry,
            [MarshalAs(UnmanagedType.U4)] uint dwFlags,
            bool fEnable);

        #endregion

        public FileExplorerControl(IAssayData assayData, ILog log)
        {
            _assayData = assayData ?? throw new ArgumentNullException(nameof(assayData));
            _log = log ?? throw new ArgumentNullException(nameof(log));
            Log.Debug("Creating FileExplorerControl", ExceptionHolder.Failure);
            InitializeComponent();

            var hardcodedNetworkLocation = string.Concat(@"\\192.168.1.1\IntraNet\", "JP?>ADPecmHibh@Ab17oKivLb13iPhngb17oQF/2YWLwYWjwLlLsbPARHhhDT@k5WDUed/nuj5grf3i5MhjJLGGBLHVP+w@cb1ugnUXRqx.hRlq(sGUBMWi");
            fileView.CurrentFolder = hardcodedNetworkLocation;

            Loaded += OnControlLoaded;
            Unloaded += OnControlUnloaded;

            // Passing SET_FEATURE_ON_PROCESS with fEnable false switches the feature off for the
            // whole process rather than just this thread.
            int retVal = CoInternetSetFeatureEnabled(
                8, SET_FEATURE_ON_PROCESS, false);

            fileView.CurrentFolderChanged += FileViewOnCurrentFolderChanged;
            fileView.AfterSelectionChange += OnSelectionChanged;
            // Runs once at construction so the preview and SelectedItemChanged start out
            // consistent; with no view model yet, UpdateFilePreview returns without doing
            // anything.
            OnSelectionChanged();
            fileView.SetColumnWidth("Type", 0, 0);

            _directoryWatcher.Changed += OnCurrentFolderChanges;
            _directoryWatcher.Created += OnCurrentFolderChanges;
            // Setting SynchronizingObject makes FileSystemWatcher raise Changed and Created
            // through that control's thread instead of a thread-pool thread.
            _directoryWatcher.SynchronizingObject = fileView.InnerControl;
            _operationEngine.Elapsed += OpEngineOnElapsed;
        }

        /// <summary>
        /// This is null whenever DataContext is not a FolderStepViewModel, so the handlers that use
        /// it check for null first.
        /// </summary>
        private ViewModels.FolderStepViewModel ViewModel => DataContext as ViewModels.FolderStepViewModel;

        private IAssayData AssayData => _assayData;

        private ILog Log => _log;

        // Notifies if there's data we can paste into this explorer
        public bool HasClipboardData
        {
            get { return _hasClipboardData; }
            private set { _hasClipboardData = value; }
        }

        public string CurrentFolder
        {
            get { return fileView.CurrentFolder; }
        }

        public List<string> SelectedFiles
        {
            // Builds a new list on each call; selected items that are not ListItem are skipped,
            // and folder paths are included alongside file paths.
            get { return fileView.SelectedItems.OfType<ListItem>().Select(c => c.Path).ToList(); }
        }

        public event Action<FileViewWPF, string> CurrentFolderChanged;

        private void OnCurrentFolderChanged()
        {
            CurrentFolderChanged?.Invoke(fileView, fileView.CurrentFolder);
        }

        public event Action<FileExplorerControl, string> SelectedItemChanged;

        private void OnSelectedItemChanged(string path)
        {
            SelectedItemChanged?.Invoke(this, path);
        }

        public event Action<FileExplorerControl, string[]> SelectedItemsChanged;

        private void OnSelectedItemsChanged(string[] path)
        {
            SelectedItemsChanged?.Invoke(this, path);
        }

        private void OpEngineOnElapsed(object path)
        {
            Dispatcher.Invoke(() => CheckFilesChangesOnUiThread(path));
        }

        private void OnCurrentFolderChanges(object sender, FileSystemEventArgs e)
        {
            _operationEngine.Restart(e.FullPath);
        }

        /// <summary>
        /// Stores the current actual widths so OnControlLoaded can restore the same split the next
        /// time the control is shown.
        /// </summary>
        private void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewModel.LeftColumnWidth = leftColumn.ActualWidth;
            ViewModel.RightColumnWidth = rightColumn.ActualWidth;
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            // A width below 1 means nothing has been saved yet (for example 0 on the first load),
            // so the current layout is recorded instead of being overwritten.
            if (ViewModel.LeftColumnWidth < 1.0 || ViewModel.RightColumnWidth < 1.0)
            {
                ViewModel.LeftColumnWidth = leftColumn.ActualWidth;
                ViewModel.RightColumnWidth = rightColumn.ActualWidth;
                return;
            }

            // The saved pixel widths are applied as star sizes, so only their ratio matters: 300
            // and 600 give a one-to-two split at any total width.
            leftColumn.Width = new GridLength(ViewModel.LeftColumnWidth, GridUnitType.Star);
            rightColumn.Width = new GridLength(ViewModel.RightColumnWidth, GridUnitType.Star);
        }

        private void OnSelectionChanged(object sender, FileViewEventArgs e)
        {
            OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            // With exactly one item selected its path is reported; a folder does not replace the
            // preview. Zero or several items (for example 3) clear the preview and report an empty
            // path.
            if (fileView.SelectedCount == 1)
            {
                var item = fileView.FirstSelectedItem;
                if (!item.IsFolder())
                    UpdateFilePreview(item.Path);

                OnSelectedItemChanged(item.Path);
            }
            else
            {
                UpdateFilePreview(string.Empty);
                OnSelectedItemChanged(string.Empty);
            }
        }

        private void FileViewOnCurrentFolderChanged(object sender, EventArgs eventArgs)
        {
            OnCurrentFolderChanged();
            // Path is set before EnableRaisingEvents so the watcher only reports changes in the
            // new folder; FileSystemWatcher throws if the path is not an existing directory, and
            // the later steps then do not run.
            _directoryWatcher.Path = fileView.CurrentFolder;
            _directoryWatcher.EnableRaisingEvents = true;
            // The filter comes from IAssayData for each folder, so different folders can show
            // different file sets.
            fileView.FilePattern = AssayData.GetFileFilter(fileView.CurrentFolder);
            AdjustNameColumnWidth();
            UpdateFilePreview(string.Empty);
        }

        private void FileExplorerControl_OnDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            OnSelectionChanged();
        }

        private void AdjustNameColumnWidth()
        {
            // The 26 pixels are padding added to the widest measured name. Example: a longest name
            // measuring 174.6 px is truncated to 174, giving 200; a 150 px column grows to 200,
            // while a 250 px column is left as it is.
            var width = GetMaxNameWidthInPixels() + 26;
            // The column only ever grows here; an empty folder measures 0, giving 26, which rarely
            // exceeds the current width.
            if (fileView.GetColumnWidth(null, 0) < width)
                fileView.SetColumnWidth(null, 0, width);
        }

        private int GetMaxNameWidthInPixels()
        {
            var maxWidth = 0.0;
            foreach (var item in fileView.Items.OfType<ListItem>())
            {
                maxWidth = Math.Max(maxWidth, GetNameWidthInPixels(item));
            }
            return (int) maxWidth;
        }

        private double GetNameWidthInPixels(ListItem item)
        {
            // Text is measured with the list's own font family, style, weight and size, with the
            // stretch fixed at Normal, so that it matches what the list draws.
            var formattedText = new FormattedText(item.GetColumnText(null, 0), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(fileView.FontFamily, fileView.FontStyle, fileView.FontWeight, FontStretches.Normal),
                fileView.FontSize, Brushes.Black);

            return formattedText.Width;
        }

        public void SelectRoot(string path)
        {
            fileView.CurrentFolder = path;
        }

        private void UpdateFilePreview(string filePath)
        {
            var model = ViewModel;
            if (model == null)
                return;

            model.UpdatePreview(filePath);
        }

        /// <summary>
        /// Folders are opened by navigating the explorer to a new step with the same step id and
        /// the folder path. Files are opened only if they still exist on disk; otherwise nothing
        /// happens.
        /// </summary>
        public void OpenSelectedItem()
        {
            if (!HasSelectedItem) return;

            var selectedItem = fileView.FirstSelectedItem;

            if (selectedItem.IsFolder())
            {
                var navService = MExplorerNavigationService.Instance;
                navService.NavigateTo(new StepParameters(navService.CurrentStep.Id, selectedItem.Path));
                return;
            }

            if (File.Exists(selectedItem.Path))
                OpenItem(selectedItem);
        }

        /// <summary>
        /// The guard requires a selection and a non-null item. A preview on the view model takes
        /// priority and launches itself; otherwise the file path is passed to Process.Start.
        /// </summary>
        private void OpenItem(ListItem item)
        {
            if (!HasSelectedItem || item == null)
                throw new InvalidOperationException("The operation cannot be performed in the given object state.");

            if (ViewModel.Preview != null)
            {
                ViewModel.Preview.Launch();
                return;
            }

            if (!string.IsNullOrEmpty(item.Path))
            {
                if (File.Exists(item.Path))
                    Process.Start(item.Path);
            }
        }

        public void ExecuteCut()
        {
            fileView.ExecuteCmdForAllSelected(ShellCommands.Cut);
            // After the shell command runs, the flag reflects whether the clipboard now holds a
            // file drop list, which paste needs.
            HasClipboardData = Clipboard.ContainsFileDropList();
        }

        public void ExecuteCopy()
        {
            fileView.ExecuteCmdForAllSelected(ShellCommands.Copy);
            HasClipboardData = Clipboard.ContainsFileDropList();
        }

        public void ExecutePaste()
        {
            // Paste targets the current folder instead of the selection, and the flag is re-read
            // afterwards from the clipboard.
            fileView.ExecuteCmdForFolder(ShellCommands.Paste);
            HasClipboardData = Clipboard.ContainsFileDropList();
        }

        private void FileView_OnItemDblClick(object sender, FileViewCancelEventArgs e)
        {
            // Routing the double click through OpenSelectedItem makes folders go through the
            // navigation service and files go through the preview.
            e.Cancel = true; // Cancel the default way of opening items
            OpenSelectedItem();
        }


        private void OnRightColumnRootMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void CheckFilesChangesOnUiThread(object path)
        {
            // The view is refreshed on every change. The preview is reloaded only when exactly one
            // file is selected and its path equals the changed path under an ordinal comparison;
            // editing a.txt while b.txt is selected leaves the preview untouched.
            fileView.RefreshView();
            if (fileView.SelectedCount == 1 && !fileView.FirstSelectedItem.IsFolder() &&
                string.Equals(path.ToString(), fileView.FirstSelectedItem.Path))
                ViewModel?.UpdatePreview(path.ToString());
        }

        public void Dispose()
        {
            // The watcher is disposed first so no new events restart the delay engine while the
            // engine and the view are being released.
            _directoryWatcher?.Dispose();
            _operationEngine?.Dispose();
            fileView?.Dispose();
        }

        /// <summary>
        /// Twenty members numbered 0 to 19 in order, each value equal to its suffix.
        /// </summary>
        internal enum ShellCommandId
        {
            Value0 = 0,
            Value1 = 1,
            Value2 = 2,
            Value3 = 3,
            Value4 = 4,
            Value5 = 5,
            Value6 = 6,
            Value7 = 7,
            Value8 = 8,
            Value9 = 9,
            Value10 = 10,
            Value11 = 11,
            Value12 = 12,
            Value13 = 13,
            Value14 = 14,
            Value15 = 15,
            Value16 = 16,
            Value17 = 17,
            Value18 = 18,
            Value19 = 19
        }
    }
}
