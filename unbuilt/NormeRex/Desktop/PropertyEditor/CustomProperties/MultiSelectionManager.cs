/*
 * Holds the checklist for a multi-value selection and keeps three views of it in step: the
 * CheckableItem flags, a comma-separated string of selected values, and a display summary.
 * Assigning SelectedItems sets each item's flag from the string and refreshes the summary. A flag
 * change reported by an item rebuilds the string from the flags, refreshes the summary and raises
 * IsSelectedChanged. Items must be loaded through UpdateCollection so that each is wrapped and its
 * change event is subscribed.
 */
using NormeRex.PlugIns.Interfaces.Desktop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    public class MultiSelectionManager
    {
        private const string AllText = "(All)";
        private const string NoneText = "(None)";

        private ObservableCollection<ISelectableItem> _items = new ObservableCollection<ISelectableItem>();
        private string _summary;
        private string _selectedItems;

        public MultiSelectionManager()
        {
        }

        public IEnumerable<ISelectableItem> Items
        {
            get { return _items; }
            // Copies the sequence into a new collection, treating null as empty. Items added here
            // are not wrapped or subscribed, and UpdateSelection only touches CheckableItem
            // entries.
            set { _items = new ObservableCollection<ISelectableItem>(value ?? Enumerable.Empty<ISelectableItem>()); }
        }

        public string Summary
        {
            get { return _summary; }
            set { _summary = value; }
        }

        public string SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                _selectedItems = value;
                UpdateSelection();
            }
        }

        private void UpdateSelection()
        {
            // Splits on commas only, with no trimming, so "a, b" yields "a" and " b", and the
            // second does not match a value of "b". A null string leaves every item unselected.
            var selectedValues = _selectedItems?.Split(',');

            foreach (var node in _items.OfType<CheckableItem>())
            {
                node.IsSelected = selectedValues?.Contains(node.Value) == true;
            }

            UpdateSummary();
        }

        public void UpdateCollection(IEnumerable<ISelectableItem> collection)
        {
            // A null or empty input is replaced with an empty sequence, so the list is simply
            // cleared.
            if (collection == null || !collection.Any())
            {
                collection = Enumerable.Empty<Data.Xml.BindingsSelectionChoice>()
                    .Select(ch => new SelectionBoundProperty.SelectableItem(ch.Value, ch.DisplayName, ch.Colour));
            }

            _items.Clear();

            foreach (var item in collection)
            {
                // Each incoming item is wrapped so that its selection flag can be tracked and
                // reported back through OnIsSelectedChanged.
                var checkableItem = new CheckableItem(item);
                checkableItem.IsSelectedChanged += OnIsSelectedChanged;
                _items.Add(checkableItem);
            }
        }
        public void UpdateSummary()
        {
            var checkedItems = _items.OfType<CheckableItem>().Where(node => node.IsSelected).ToList();
            // No checked items gives "(None)", all checked gives "(All)", and otherwise the
            // display names are joined with a comma and space. For example, A and C checked out of
            // A, B, C gives "A, C". The all-checked test compares against the full item count,
            // including any non-CheckableItem entries.
            Summary = checkedItems.Any()
                ? (checkedItems.Count == _items.Count ? AllText : string.Join(", ", checkedItems.Select(i => i.DisplayName)))
                : NoneText;
        }

        public void OnIsSelectedChanged(CheckableItem sender, bool state)
        {
            UpdateSummary();
            // Setting SelectedItems reruns UpdateSelection, which reapplies the flags from the
            // freshly built string and updates the summary again.
            SelectedItems = FormatValue(_items.OfType<CheckableItem>().Where(node => node.IsSelected));

            RaiseIsSelectedChanged();
        }

        public event Action IsSelectedChanged;

        private void RaiseIsSelectedChanged()
        {
            IsSelectedChanged?.Invoke();
        }

        private string FormatValue(IEnumerable<ISelectableItem> items)
        {
            // Values are joined with a bare comma, the same separator that UpdateSelection splits
            // on.
            return string.Join(",", items.Select(i => i.Value));
        }
    }
}
