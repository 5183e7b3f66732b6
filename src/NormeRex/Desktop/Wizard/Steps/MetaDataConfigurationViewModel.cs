/*
 * Backs a wizard step where the user builds a list of metadata entries by clicking cells in a
 * spreadsheet view. Init loads default entries, reads each one's current cell text, and appends
 * one blank row for new input. Each click fills the selected row's name or value column, and
 * MoveSelection then advances, adding a fresh blank row once the last one is filled. Rows ask to
 * be removed through the IMetaDataItemVisitor callback. GetCurrent validates every row and returns
 * the named, cell-bound ones as ImportMeta.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BuildMetadata;
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Controls;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class MetaDataConfigurationViewModel : WorkbookSelectorViewModelBase, IMetaDataItemVisitor
    {
        /// <summary>
        /// Column 0 holds the entry name and column 1 holds its value; ApplyCellToSelectedItem
        /// switches on these same two numbers.
        /// </summary>
        private const int NameColumnIndex = 0; 
        private const int ValueColumnIndex = 1; 
        private const int ColumnCount = 2;

        private int _selectedRowIndex;
        private int _selectedColumnIndex;

        private readonly ObservableCollection<MetaDataItemViewModel> _items =
            new ObservableCollection<MetaDataItemViewModel>();
        
        public MetaDataConfigurationViewModel(ISandboxBuilder sandboxBuilder, ILog log) 
            : base(sandboxBuilder, log)
        {
            SelectionMode = CellSelectionMode.Single;
        }

        public IEnumerable<MetaDataItemViewModel> Meta => _items;

        public int SelectedRowIndex
        {
            get => _selectedRowIndex;
            set
            {
              
                // The old row is unselected before the index changes, so its highlight flags are
                // cleared. The new row is then selected with the current column, and
                // CurrentRowChanged is raised even when the index is unchanged.
                var oldItem = SelectedItem;
                if (oldItem != null)
                    oldItem.Unselect();

                Set(ref _selectedRowIndex, value);

                var newItem = SelectedItem;
                if (newItem != null)
                    newItem.Select(SelectedColumnIndex);

                RaiseCurrentRowChanged();
            }
        }

        public int SelectedColumnIndex
        {
            get => _selectedColumnIndex;
            set
            {
                Set(ref _selectedColumnIndex, value);

                var item = SelectedItem;
                if (item != null)
                    item.Select(value);
            }
        }

        /// <summary>
        /// Any out-of-range index yields null, for example -1 from SelectItem or any index after
        /// the list is cleared. Callers check for that.
        /// </summary>
        internal MetaDataItemViewModel SelectedItem => _items.ElementAtOrDefault(SelectedRowIndex);

        public event Action CurrentRowChanged;

        public void Init(IImportFile file, IEnumerable<ImportMeta> defaultMetaData)
        {
            // The base Init runs first because CreateItem below reads cell values through Reader.
            Init(file);

            _items.Clear();

            var meta = defaultMetaData ?? Enumerable.Empty<ImportMeta>();
            foreach (var metaDataItem in meta)
            {
                var viewModel = CreateItem(metaDataItem);
                _items.Add(viewModel);
            }

            // The trailing blank row is always kept as the place where new entries are typed or
            // clicked in.
            AddEmptyItem();

            SelectedRowIndex = 0;
        }

        private void AddEmptyItem()
        {
            _items.Add(new MetaDataItemViewModel(this));
        }

        protected override void OnSelectionChanged(RangeSelectionChangedEventArgs e)
        {
            // Only the top-left cell of the selection is used, with the file-name part removed
            // from its address.
            var address = e.RangeSelection[0, 0].ToString();
            address = ImportCellsHelper.RemoveFileName(address);

            if (SelectedItem == null)
                return;

            ApplyCellToSelectedItem(address);
            MoveSelection();
        }

        private void ApplyCellToSelectedItem(string address)
        {
            var now = Reader.ReadCellsData(address)
                            .FirstOrDefault();
            // Clicking in the name column stores only the trimmed text. Clicking in the value
            // column stores both the text and the cell address, and that address is what
            // GetCurrent exports.
            switch (SelectedColumnIndex)
            {
                case 0:
                    SelectedItem.Name = StringHelpers.TrimMetaDataItemName(now);
                    break;
                case 1:
                    SelectedItem.Value = now;
                    SelectedItem.Selection = address;
                    break;
            }
        }

        /// <summary>
        /// Example: with the name column of row 2 selected, the selection moves to the value column
        /// of row 2. From the value column of the last row, a blank row is added, the row index
        /// moves down, and the column resets to name.
        /// </summary>
        public void MoveSelection()
        {
            if (SelectedColumnIndex == NameColumnIndex)
            {
                SelectedColumnIndex++;
                return;
            }

            if (SelectedRowIndex == _items.Count - 1)
                AddEmptyItem();

            SelectedRowIndex++;
            SelectedColumnIndex = NameColumnIndex;
        }

        private MetaDataItemViewModel CreateItem(ImportMeta meta)
        {
            return new MetaDataItemViewModel(this)
            {
                Name = meta.Name,
                Selection = meta.Selection,
                Value = ReadCellValue(meta.Selection)
            };
        }

        private bool ValidateItems(out string errorMessage)
        {
            errorMessage = null;

            // ForceValidation re-raises each row's properties so its errors are computed. Blank
            // rows pass, because the rules accept an empty name together with an empty value.
            foreach (var item in _items)
                item.ForceValidation();

            if (_items.All(item => !item.HasErrors))
                return true;

            errorMessage = "Some metadata items does not have all parameters set.";
            return false;
        }

        public ImportMeta[] GetCurrent(out string errorMessage)
        {
            // On failure this returns an empty array and the message. Otherwise only rows with
            // both a name and a selection are exported, which drops the blank row. The read Value
            // is not copied.
            if (!ValidateItems(out errorMessage))
                return Array.Empty<ImportMeta>();

            var query =
                from item in _items
                where item.IsValid()
                select new ImportMeta
                {
                    Name = item.Name,
                    Selection = item.Selection
                };

            return query.ToArray();
        }

        public void SelectItem(MetaDataItemViewModel context)
        {
            // IndexOf returns -1 for an item not in the list, which leaves no row selected.
            SelectedRowIndex = _items.IndexOf(context);
        }

        private string ReadCellValue(string address)
        {
            return Reader.ReadCellsData(address)
                .FirstOrDefault();
        }

        private void RaiseCurrentRowChanged()
        {
            CurrentRowChanged?.Invoke();
        }

        void IMetaDataItemVisitor.Visit(MetaDataItemViewModel item)
        {
            if (item == null)
                return;

            // The last row is the blank input row, so it is cleared instead of removed.
            if (_items.LastOrDefault() == item)
            {
                item.Name = item.Value = item.Selection = string.Empty;
                return;
            }

            // The selection is clamped after removal. Example: with 3 rows and row 2 selected,
            // removing any row leaves 2 rows and selects min(2, 1) = 1.
            var row = Math.Max(0, SelectedRowIndex);

            _items.Remove(item);

            SelectedRowIndex = Math.Min(row, _items.Count - 1);
            SelectedColumnIndex = NameColumnIndex;
        }
    }
}
