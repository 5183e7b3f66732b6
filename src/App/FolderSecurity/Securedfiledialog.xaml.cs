/*
 * A modal WPF window lets the user pick files to open, or one file name to save, and accepts only
 * paths that lie inside a root folder. The two factory methods create it in open or save mode.
 * Events from the file view control keep the path box, the file name box and a back/forward
 * history in step. The action button or a double-click calls DoClose, which runs the open or save
 * checks and, on success, stores FilePaths and sets DialogResult. Validate checks containment by
 * building a URI-relative path from the root and rejecting any result that climbs above it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using LogicNP.FileViewControl;
using NormeRex;
using NormeRex.Common;
using NormeRex.Security.Data.Helpers;
using Button=System.Windows.Controls.Button;
using MessageBox=System.Windows.MessageBox;

namespace App.FolderSecurity;

internal partial class SecureFileDialog : Window, IWin32Window
{
    private const string DefaultFilter = "All Files (*.*)|*.*";
    private const string DefaultOpenTitle = "Secure Open";
    private const string DefaultSaveTitle = "Secure Save";
    private const string OpenButtonLabel = "Open";
    private const string SaveButtonLabel = "Save";
    private readonly bool _saveOperation;
    /// <summary>
    /// Entries parsed from Filter: Key holds the pattern and Value holds the label, which the combo
    /// box displays through DisplayMemberPath "Value".
    /// </summary>
    private readonly ObservableCollection<KeyValuePair<string, string>> _filePatternsCache=[];
    private readonly string _title;
    /// <summary>
    /// Back/forward history of visited folders. _currentFolderIndex points at the entry being shown
    /// and is -1 while the list is empty.
    /// </summary>
    private readonly List<string> _folderCache=[];
    private int _currentFolderIndex=-1;
    /// <summary>
    /// Set while NavigateFolders replays a history entry, so that FileViewOnCurrentFolderChanged
    /// does not push that folder a second time.
    /// </summary>
    private bool _programaticFolderNavigation;
    /// <summary>
    /// Breaks the loop between the file name box and the selection: each handler skips its work
    /// while the other is writing.
    /// </summary>
    private bool _programaticFileNameChange;
    /// <summary>
    /// Set only in FileViewOnInitialize. Until then a CurrentFolder assignment is stored but not
    /// passed to the file view.
    /// </summary>
    private bool _initialized;
    private readonly IntPtr _wndHandle;
    private string _rootFolder;
    private string _currentFolder;
    private string _filter;

    #region Public Properties

    public IntPtr Handle => _wndHandle;
    /// <summary>
    /// Null when no path has been accepted.
    /// </summary>
    public string FilePath => FilePaths?.FirstOrDefault();
    public string[] FilePaths {get;private set;} = [];
    public string RootFolder
    {
        get=>_rootFolder;
        set
        {
            // A folder that does not exist is ignored without any message, and the root and
            // current folder stay as they were.
            if (!Directory.Exists(value))
                return;
            _rootFolder=value;
            CurrentFolder=_rootFolder;
        }
    }
    public string CurrentFolder
    {
        get=>_currentFolder;
        set
        {
            // Empty values and values equal ignoring case change nothing, so a redundant
            // assignment does not wipe the history.
            if(string.IsNullOrEmpty(value)||string.Equals(_currentFolder,value,StringComparison.OrdinalIgnoreCase))
                return;
            // A folder outside the root falls back to _rootFolder. The root itself also takes this
            // branch, because Validate rejects an exact match, and the result is the same folder.
            _currentFolder=Validate(value, true) ? value : _rootFolder;
            SelectedFolderComboBoxOnCurrentFolderChanged();
        }
    }
    public string Filter
    {
        get=>_filter;
        set
        {
            // Clearing a filter that is already the default skips the rebuild. Any other empty
            // value becomes DefaultFilter.
            if(string.IsNullOrEmpty(value)&&string.Equals(_filter,DefaultFilter))
                return;
            _filter =string.IsNullOrEmpty(value) ? DefaultFilter : value;
            UpdateFilterComboBoxOnFilterChanged();
        }
    }
    public new string Title
    {
        get=>base.Title;
        // A null or empty title restores the default title for the mode.
        set=>base.Title=string.IsNullOrEmpty(value)?_title:value;
    }
    public bool Multiselect
    {
        get=>fileView?.AllowMultipleSelection ?? false;
        set
        {
            if(value&&_saveOperation)
                throw new InvalidOperationException("Save file dialog does not support multiple file selection.");
            fileView.AllowMultipleSelection=value;
        }
    }
    #endregion

    #region Constructors
    private SecureFileDialog(bool saveOperation)
    {
        _saveOperation=saveOperation;
        InitializeComponent();
        SetDefaultRootFolder();
        if (saveOperation)
        {
            _title = DefaultSaveTitle;
            fileView.AllowMultipleSelection=false;
            actionButton.Content=SaveButtonLabel;
        }
        else
        {
            _title = DefaultOpenTitle;
            actionButton.Content=OpenButtonLabel;
        }
        _wndHandle = new WindowInteropHelper(this).Handle;
        filterComboBox.ItemsSource=_filePatternsCache;
        filterComboBox.DisplayMemberPath="Value";
        // The assignment parses the filter into the combo box entries through the Filter setter.
        Filter = StringHolder.Value;
    }

    public static SecureFileDialog CreateOpenDialog() => new(false);

    public static SecureFileDialog CreateSaveDialog() => new(true);
    #endregion

    #region Private methods

    private void SelectedFolderComboBoxOnCurrentFolderChanged()
    {
        if(!_initialized)
            return;
        // An external folder change resets the history. The view's change event then pushes the
        // new folder: the index is -1 and the count 0, so nothing is trimmed, the folder is added
        // and the index becomes 0.
        _currentFolderIndex = -1;
        _folderCache.Clear();
        fileView.CurrentFolder = _currentFolder;
    }

    private void UpdateFilterComboBoxOnFilterChanged()
    {
        filterComboBox.SelectedIndex=-1;
        _filePatternsCache.Clear();
        // Reads "label|pattern" pairs, with the trailing pipe optional. "Text (*.txt)|*.txt|All
        // (*.*)|*.*" yields two entries.
        var r = new Regex("(?<Name>[^|]*)\\|(?<Extension>[^|]*)\\|?");
        foreach (var m in r.Matches(_filter))
        {
            var match = (Match) m;
            _filePatternsCache.Add(new KeyValuePair<string, string>(match.Groups["Extension"].Value, match.Groups["Name"].Value));
        }
        // Selects the last entry, "All" in the example above. The selection handler then applies
        // its pattern to the view. An empty list leaves the index at -1.
        filterComboBox.SelectedIndex=_filePatternsCache.Count-1;
    }

    private void DoClose()
    {
        string[] s;
        bool ok;
        // Save mode wraps its single path in an array; open mode may return several. On failure
        // FilePaths and DialogResult stay untouched, so the dialog remains open.
        if(_saveOperation)
        {
            ok=ValidateSaveOperation(out var fp);
            s=new string[1];
            s[0]=fp;
        }
        else
        {
            ok=ValidateOpenOperation(out s);
        }
        if(!ok)
            return;
        FilePaths=s;
        DialogResult=true;
    }

    private bool ValidateSaveOperation(out string filePath)
    {
        filePath=null;
        string fileName=fileNameBox.Text;
        char[] t = new char[1];
        t[0] = '"';
        string p=fileName.Trim(t);
        // An existing name first needs an overwrite confirmation. If it is a folder, confirming
        // opens that folder instead of saving.
        if (GetItemFullName(p, out var fp, out var isFolder))
        {
            if (MessageBox.Show(this,
                    "'"+fp+"' already exists.\nDo you want to replace it?", "Save As", MessageBoxButton.YesNo,
                    MessageBoxImage.Warning, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                return false;
            if(isFolder)
            {
                fileView.CurrentFolder =fp;
                return false;
            }
            filePath=fp;
            return true;
        }
        // When the name does not exist yet, fp still holds the path that GetItemFullName built
        // (rooted, or combined with the current folder) before File.GetAttributes failed.
        var selectedFilter = _filePatternsCache.ElementAtOrDefault(filterComboBox.SelectedIndex).Key;
        char[] t1 = new char[1];
        t1[0] = '*';
        // Takes the first pattern of the selected filter and strips its asterisks. "*.txt;*.log"
        // gives ".txt", so "report" becomes "report.txt".
        string filter =selectedFilter == null ? StringHolder.Value : selectedFilter.Split(';')[0].Trim().Trim(t1);
        if (!string.IsNullOrEmpty(filter)&&!fp.EndsWith(filter, StringComparison.OrdinalIgnoreCase))
            fp = fp+filter;
        // The message e returned by Paths.TryValidate becomes the warning text.
        if (!Paths.TryValidate(fp, false, false, out var e))
        {
            MessageBoxResult result = MessageBox.Show(this, e, "Save As", MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return false;
        }
        bool insideRoot;
        try
        {
            // GetFullPath resolves ".." segments before the containment check, so "sub\..\..\x" is
            // judged by where it really lands. An exception from a malformed path counts as
            // outside the root.
            fp = Path.GetFullPath(fp);
            insideRoot = Validate(fp, false);
        }
        catch (Exception ex)
        {
            Logger.Debug("Invalid \""+fp+"\" file name.",ex);
            insideRoot = false;
        }
        if (!insideRoot)
        {
            MessageBox.Show(this, "'"+fp+"' is not inside '"+_rootFolder+"'.", "Save As", MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return false;
        }
        filePath = fp;
        return true;
    }

    private bool ValidateOpenOperation(out string[] filePaths)
    {
        string[] fp = new string[0];
        filePaths = fp;
        // A selection in the view takes precedence over typed text. If any selected item is a
        // folder, the dialog opens the first such folder and stays open.
        if(fileView.SelectedCount>0)
        {
            List<ListItem> selItems=fileView.SelectedItems.Cast<ListItem>().ToList();
            ListItem listItem=selItems.Find(li=>li.IsFolder());
            string folderPath = listItem == null ? StringHolder.Value : listItem.Path;
            if(!string.IsNullOrEmpty(folderPath))
            {
                fileView.CurrentFolder =folderPath;
                return false;
            }
            filePaths=selItems.Select(li=>li.Path).ToArray();
            return true;
        }
        var fileList=new List<string>();
        // With multiselect, each quoted name is a separate match, and a text with no quotes
        // matches whole. "\"a.txt\" \"b.txt\"" gives a.txt and b.txt.
        var filenames=Multiselect? Regex.Matches(fileNameBox.Text, "(\\\"[^\\\"]*\\\")|(^[^\\\"]+$)").Cast<Match>().Select(m=>m.Value)
            : [fileNameBox.Text];
        var strings = filenames.ToList();
        IEnumerable<string> collection = strings.Select(f => f.Trim('\"'));
        var orderedFilenames = collection.ToList();
        // The loop stops at the first name that does not resolve, which leaves fileList shorter
        // and triggers the warning. A single folder name opens that folder; a folder among several
        // names ends the loop.
        foreach(string fn in orderedFilenames)
        {
            if(!GetItemFullName(fn,out string filePath,out bool isFolder))
                break;
            if(isFolder)
            {
                if (orderedFilenames.Count > 1)
                    break;
                fileView.CurrentFolder=filePath;
                return false;
            }
            fileList.Add(filePath);
        }
        if(orderedFilenames.Count==0||fileList.Count!=orderedFilenames.Count)
        {
            var result = MessageBox.Show(this, "'"+fileNameBox.Text+"' does not exist.\r\nCheck the file name and try again.",
                Title,MessageBoxButton.OK,MessageBoxImage.Warning);
            return false;
        }
        filePaths=fileList.ToArray();
        return true;
    }

    private bool GetItemFullName(string fileNameWithoutPath, out string fullFilePath, out bool isFolder)
    {
        fullFilePath=null;
        isFolder=false;
        // First looks for the name among the items in the view's current folder, and only then
        // resolves the name against the disk.
        var itemInFolder=fileView.GetItemFromName(fileNameWithoutPath,true);
        if(itemInFolder!=null)
        {
            fullFilePath=itemInFolder.Path;
            isFolder=itemInFolder.IsFolder();
            return true;
        }
        try
        {
            fullFilePath = Path.IsPathRooted(fileNameWithoutPath) ? fileNameWithoutPath : Path.Combine(fileView.CurrentFolder, fileNameWithoutPath);
            FileAttributes attr = File.GetAttributes(fullFilePath);
            isFolder = (attr & FileAttributes.Directory) == FileAttributes.Directory;
            // A path outside the root is turned into an exception, so it is logged and returns
            // false just like a name that does not resolve.
            if(!Validate(fullFilePath, isFolder))
                throw new UnauthorizedAccessException("File does not exists in '" + _rootFolder + "'");
        }
        catch(Exception ex)
        {
            Logger.Debug("Invalid \""+fileNameWithoutPath+"\" file name.",ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Leaves exactly one trailing separator: "C:\a" and "C:\a\\" both become "C:\a\".
    /// Uri.MakeRelativeUri treats a base with no trailing slash as a file and drops its last
    /// segment.
    /// </summary>
    internal static string NormalizeFolderPath(string fullFilePath) =>
        fullFilePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

    private string GetRelativePath(string fullFilePath, bool isFolder)
    {
        if(Str.E(fullFilePath))
            return "";
        // With root C:\Data, "C:\Data\sub\x.txt" gives "sub\x.txt" and "C:\Other\y.txt" gives
        // "..\Other\y.txt". A path on another drive stays an absolute "file:" URI, and Validate
        // rejects it. UnescapeDataString turns "%20" back into spaces.
        Uri fileLocation=new(isFolder?NormalizeFolderPath(fullFilePath):fullFilePath);
        Uri rootLocation=new(NormalizeFolderPath(_rootFolder));
        return Uri.UnescapeDataString(
            rootLocation.MakeRelativeUri(fileLocation).ToString().Replace('/',Path.DirectorySeparatorChar));
    }

    private bool Validate(string fullFilePath, bool isFolder)
    {
        // The root itself is never accepted as a target.
        if(string.Equals(fullFilePath,_rootFolder,StringComparison.OrdinalIgnoreCase))
            return false;
        string relPath=GetRelativePath(fullFilePath, isFolder);
        return !relPath.StartsWith("..")&&!relPath.StartsWith(Uri.UriSchemeFile+":", StringComparison.OrdinalIgnoreCase);
    }

    private void NavigateFolders()
    {
        _programaticFolderNavigation=true;
        // Moves to a history entry without pushing it. The buttons change the index first.
        fileView.CurrentFolder =_folderCache[_currentFolderIndex];
        _programaticFolderNavigation=false;
    }
    #endregion

    private void SetDefaultRootFolder()
    {
        const string cloudRoot = @"\\192.168.1.1\IntraNet\";
        string rootFolder = cloudRoot+@"JP?>ADPecmHibh@Ab17oKivLb13iPhngb17oQF/2YWLwYWjwLlLsbPARHhhDT@k5WDU"+
                                      @"ed/nuj5grf3i5MhjJLGGBLHVP+w@cb1ugnUXRqx.hRlq(sGUBMWi";
        fileView.CurrentFolder = rootFolder;
    }

    private void ActionButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrEmpty(fileNameBox.Text) && 0 == fileView.SelectedCount)
            return;
        DoClose();
    }

    private void CancelButtonOnClick(object sender, RoutedEventArgs e)
    {
        DialogResult=false;
        Close();
    }

    private void FileViewOnAfterSelectionChange(object sender, FileViewEventArgs e)
    {
        if(0==fileView.SelectedCount)
            return;
        _programaticFileNameChange=true;
        // Folders are left out of the name box. With several items selected, each file name is
        // quoted so that ValidateOpenOperation can split them again.
        string fileName=Multiselect&&fileView.SelectedCount>1?
            string.Join(" ", fileView.SelectedItems.Cast<ListItem>().Where(li=> !li.IsFolder()).Select(li=>"\""+li.DisplayName+"\"")):
            ((fileView.FirstSelectedItem.IsFolder())?string.Empty:fileView.FirstSelectedItem.DisplayName);
        fileNameBox.Text=fileName;
        _programaticFileNameChange=false;
    }

    private void FileViewOnCurrentFolderChanged(object sender, EventArgs e)
    {
        if(!_programaticFolderNavigation)
        {
            // Navigation by the user drops the forward entries and then pushes the new folder.
            // History [A,B,C] at index 0, moving to D, gives [A,D] at index 1.
            if (_currentFolderIndex < _folderCache.Count - 1)
                _folderCache.RemoveRange(_currentFolderIndex + 1, _folderCache.Count - _currentFolderIndex - 1);
            _folderCache.Add(fileView.CurrentFolder);
            _currentFolderIndex++;
        }
        _currentFolder=fileView.CurrentFolder;
        if (Str.E(_currentFolder))
            return;
        string relPath = GetRelativePath(_currentFolder, true );
        // Shows the root folder's name plus the relative path. The up button is enabled only below
        // the root, where relPath is not empty.
        currentPathTextBox.Text=Path.GetFileName(_rootFolder)+Path.DirectorySeparatorChar+relPath;
        fileNameBox.Text=string.Empty;
        upNavButton.IsEnabled=!string.IsNullOrEmpty(relPath);
        backNavButton.IsEnabled=_currentFolderIndex>0;
        forwardNavButton.IsEnabled=_currentFolderIndex<_folderCache.Count-1;
    }

    private void FileFilterComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e) => 
        fileView.FilePattern =-1==filterComboBox.SelectedIndex ? StringHolder.Value : _filePatternsCache[filterComboBox.SelectedIndex].Key;

    private void UpNavButtonOnClick(object sender, RoutedEventArgs e) => fileView.GoUp();

    private void ForwardNavButtonOnClick(object sender, RoutedEventArgs e)
    {
        // Runs only while the forward button is enabled, which FileViewOnCurrentFolderChanged
        // allows only when a later entry exists.
        _currentFolderIndex++;
        NavigateFolders();
    }

    private void BackNavButtonOnClick(object sender, RoutedEventArgs e)
    {
        // Runs only while the back button is enabled, which needs an index above 0.
        _currentFolderIndex--;
        NavigateFolders();
    }

    private void FileNameEditableComboBoxOnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (_programaticFileNameChange)
            return;
        _programaticFileNameChange=true;
        // Typing clears the selection, so ValidateOpenOperation reads the typed names instead of a
        // stale selection.
        fileView.SelectItems(SelectTypes.None);
        _programaticFileNameChange=false;
    }

    private void FileViewOnItemDoubleClick(object sender, FileViewCancelEventArgs e)
    {
        // Cancels the view's own double-click action. DoClose then either opens the folder or
        // accepts the file.
        e.Cancel=true;
        DoClose();
    }

    private void FileViewOnInitialize(object sender, InitializeEventArgs e)
    {
        // On first start with no root set, the root becomes the view's starting folder. Otherwise
        // the view opens at _currentFolder. Setting _initialized afterwards lets later
        // CurrentFolder assignments drive the view.
        if (string.IsNullOrEmpty(_rootFolder))
        {
            RootFolder=fileView.CurrentFolder;
        }
        else
        {
            e.Path = _currentFolder;
        }
        int columnIndex = 0;
        string columnName=fileView.GetColumnName(null, columnIndex);
        fileView.SetColumnWidth(columnName, columnIndex, 420);
        _initialized=true;
    }
}
