/*
 * Keeps a list of checkable items in step with a comma-separated string of selected values and
 * rebuilds Summary through SelectionSummaryBuilder. Setting SelectedItems marks each CheckableItem
 * whose Value is in the string; toggling an item writes the selected values back into
 * SelectedItems and raises IsSelectedChanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
	public class MultiSelectionManager
	{
		public event Action IsSelectedChanged;
		public MultiSelectionManager()
		{
		}
		public IEnumerable<ISelectableItem> Items
		{
			get
			{
				return _items;
			}
			set
			{
				// A null value becomes an empty collection; items set here are copied as given,
				// without the CheckableItem wrapping and subscription that UpdateCollection adds.
				_items = new ObservableCollection<ISelectableItem>(value ?? Enumerable.Empty<ISelectableItem>());
			}
		}
		public string Summary { get; set; }
		public string SelectedItems
		{
			get
			{
				return _selectedItemsString;
			}
			set
			{
				_selectedItemsString = value;
				UpdateSelectedItems();
			}
		}
		private void UpdateSelectedItems()
		{
			// Example: "a,c" splits into "a" and "c", so items with those values become selected
			// and all others cleared; a null string clears every item, and "a, c" does not match
			// "c" because parts are not trimmed.
			var selectedValues = _selectedItemsString?.Split(',');
			foreach (CheckableItem item in _items.OfType<CheckableItem>())
				item.IsSelected = selectedValues?.Contains(item.Value) ?? false;
			UpdateSummary();
		}
		public void UpdateCollection(IEnumerable<ISelectableItem> collection)
		{
			if (collection == null || !collection.Any())
				collection = Enumerable.Empty<BindingsSelectionChoice>().Select(choice =>
					new SelectableItem(choice.Value, choice.DisplayName, choice.Colour));
			_items.Clear();
			foreach (var item in collection)
			{
				// Wrapping and subscribing each item routes its toggles back through
				// OnIsSelectedChanged.
				var converted = new CheckableItem(item);
				converted.IsSelectedChanged += OnIsSelectedChanged;
				_items.Add(converted);
			}
		}
		public void UpdateSummary()
		{
			Summary = SelectionSummaryBuilder.Build(_items.OfType<CheckableItem>().ToList());
		}
		public void OnIsSelectedChanged(CheckableItem sender, bool state)
		{
			UpdateSummary();
			SelectedItems = BuildItemString(_items.OfType<CheckableItem>().Where(i => i.IsSelected));
			RaiseIsSelectedChanged();
		}
		private void RaiseIsSelectedChanged() => IsSelectedChanged?.Invoke();
		private string BuildItemString(IEnumerable<ISelectableItem> items) => string.Join(",", items.Select(i => i.Value));
		private ObservableCollection<ISelectableItem> _items = new ObservableCollection<ISelectableItem>();
		private string _selectedItemsString;
	}
}
