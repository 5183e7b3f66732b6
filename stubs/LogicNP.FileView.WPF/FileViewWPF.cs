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

        public void SetColumnWidth(string columnName, int columnIndex, int width) => columnWidths[columnName] = width;
    }
}
