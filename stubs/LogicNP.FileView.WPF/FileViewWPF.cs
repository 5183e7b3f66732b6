// Stand-in for LogicNP's FileView control (LogicNP.FileView.WPF, not served): a plain WPF control with the members our code and XAML use; it renders nothing of its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace LogicNP.FileViewControl
{
    /// <summary> The items to select in SelectItems. </summary>
    public enum SelectTypes
    {
        None,
        All,
    }

    /// <summary> One file or folder shown in the view. </summary>
    public class ListItem
    {
        public ListItem(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string DisplayName => System.IO.Path.GetFileName(Path);

        public bool IsFolder() => Directory.Exists(Path);

        /// <summary> The text of the item's column: its name in column 0. </summary>
        public string GetColumnText(object column, int columnIndex) => columnIndex == 0 ? DisplayName : string.Empty;
    }

    public class FileViewEventArgs : EventArgs
    {
    }

    public class FileViewCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class InitializeEventArgs : EventArgs
    {
        /// <summary> The folder the view starts in. </summary>
        public string Path { get; set; }
    }

    /// <summary>
    /// Lists the files of CurrentFolder that match FilePattern; the selection is kept in memory.
    /// </summary>
    public class FileViewWPF : Control
    {
        private readonly List<ListItem> selectedItems = new List<ListItem>();
        private readonly Dictionary<string, int> columnWidths = new Dictionary<string, int>();
        private string currentFolder = string.Empty;

        public event EventHandler<FileViewEventArgs> AfterSelectionChange;
        public event EventHandler CurrentFolderChanged;
        public event EventHandler<InitializeEventArgs> Initialize;
        public event EventHandler<FileViewCancelEventArgs> ItemDblClick;

        public FileViewWPF()
        {
            Loaded += (sender, args) =>
            {
                var e = new InitializeEventArgs { Path = currentFolder };
                Initialize?.Invoke(this, e);
                CurrentFolder = e.Path;
            };
        }

        public bool AllowMultipleSelection { get; set; }

        public string FilePattern { get; set; } = "*.*";

        public string CurrentFolder
        {
            get => currentFolder;
            set
            {
                currentFolder = value ?? string.Empty;
                selectedItems.Clear();
                CurrentFolderChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedCount => selectedItems.Count;

        public IList SelectedItems => selectedItems;

        public ListItem FirstSelectedItem => selectedItems.FirstOrDefault();

        public ListItem GetItemFromName(string name, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(name) || !Directory.Exists(currentFolder))
                return null;
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var path = Directory.EnumerateFileSystemEntries(currentFolder)
                .FirstOrDefault(p => string.Equals(Path.GetFileName(p), name, comparison));
            return path == null ? null : new ListItem(path);
        }

        public void GoUp()
        {
            var parent = Directory.GetParent(currentFolder);
            if (parent != null)
                CurrentFolder = parent.FullName;
        }

        public void SelectItems(SelectTypes types)
        {
            selectedItems.Clear();
            if (types == SelectTypes.All && Directory.Exists(currentFolder))
                selectedItems.AddRange(Directory.EnumerateFileSystemEntries(currentFolder, FilePattern).Select(p => new ListItem(p)));
            AfterSelectionChange?.Invoke(this, new FileViewEventArgs());
        }

        public string GetColumnName(object item, int columnIndex) => columnIndex == 0 ? "Name" : "Column" + columnIndex;

        public void SetColumnWidth(string columnName, int columnIndex, int width) => columnWidths[columnName ?? GetColumnName(null, columnIndex)] = width;

        /// <summary> The width set for the column (by its name, or its index when no name is given), 0 if none was set. </summary>
        public int GetColumnWidth(string columnName, int columnIndex)
        {
            columnWidths.TryGetValue(columnName ?? GetColumnName(null, columnIndex), out var width);
            return width;
        }

        /// <summary> The files and folders of the current folder that match FilePattern. </summary>
        public IList Items => Directory.Exists(currentFolder)
            ? Directory.EnumerateFileSystemEntries(currentFolder, FilePattern).Select(p => new ListItem(p)).ToList()
            : new List<ListItem>();

        /// <summary> The shell's window control that the view hosts; the stand-in hosts none. </summary>
        public System.ComponentModel.ISynchronizeInvoke InnerControl => null;

        /// <summary> Cut and copy put the selected files on the clipboard (as the shell does). </summary>
        public void ExecuteCmdForAllSelected(ShellCommands command)
        {
            if ((command == ShellCommands.Cut || command == ShellCommands.Copy) && selectedItems.Count > 0)
            {
                var files = new System.Collections.Specialized.StringCollection();
                files.AddRange(selectedItems.Select(item => item.Path).ToArray());
                System.Windows.Clipboard.SetFileDropList(files);
            }
        }

        /// <summary> Paste copies the clipboard's files into the current folder. </summary>
        public void ExecuteCmdForFolder(ShellCommands command)
        {
            if (command != ShellCommands.Paste || !System.Windows.Clipboard.ContainsFileDropList() || !Directory.Exists(currentFolder))
                return;
            foreach (string file in System.Windows.Clipboard.GetFileDropList())
            {
                if (File.Exists(file))
                    File.Copy(file, Path.Combine(currentFolder, Path.GetFileName(file)), false);
            }
        }

        /// <summary> The listing is read from disk each time, so there is nothing to refresh. </summary>
        public void RefreshView()
        {
        }

        public void Dispose()
        {
            selectedItems.Clear();
        }
    }

    /// <summary> The shell commands the view runs on its items. </summary>
    public enum ShellCommands
    {
        Cut,
        Copy,
        Paste,
    }
}
