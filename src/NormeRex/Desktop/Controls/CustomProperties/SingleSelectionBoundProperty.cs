/*
 * Backs a single-choice list whose chosen item's Value string is stored through the core.
 * Selecting by index goes through SelectedItem, which validates and writes the value before
 * storing the item. When the list is replaced, SyncSelectionState tries to keep the current choice
 * by Id, otherwise falls back to the item at the old position or the last item, and writes that
 * back. In other cases it selects the item matching the stored value.
 */
using System;
using System.Linq;
using System.Windows;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal sealed class SingleSelectionBoundProperty : SelectionBoundProperty
    {
        private ISelectableValue _selectedItem;

        public SingleSelectionBoundProperty(PropertyMapperCore<string> core, BindingsCategory category,
            BindingsSelection selection)
            : base(core, category, selection)
        {
        }

        public ISelectableValue SelectedItem
        {
            get => _selectedItem;
            private set
            {
                // Validation and the write happen before the item is stored; a null item is
                // flagged as an error but does not clear the current selection.
                ValidateAndSetValue(value);
                SetSelectedItem(value);
            }
        }

        private void SetSelectedItem(ISelectableValue item)
        {
            if (item == null)
            {
                return;
            }

            _selectedItem = item;
            RaisePropertyChanged(nameof(SelectedItem));
            RaisePropertyChanged(nameof(SelectedItemIndex));
        }

        public int SelectedItemIndex
        {
            // Gives -1 when nothing is selected or the selected item is no longer in _items.
            get => _items.IndexOf(SelectedItem);
            set
            {
                // Out-of-range indexes, including -1, are ignored and leave the selection and
                // error state unchanged.
                if (value > -1 && value < _items.Count)
                {
                    SelectedItem = _items[value];
                }
            }
        }

        public override string SelectedIndexPropertyName => nameof(SelectedItemIndex);

        public override Type PropertyType
            => HasCustomClassEditor
                ? typeof(CustomClassEditorMarker)
                : typeof(SelectableItem);

        public override object GetValue() => SelectedItem;

        public override void SetValue(object value)
        {
        }

        protected override void SyncSelectionState(bool suppressSelectionAdjustment)
        {
            // The keep-selection path runs only after an explicit new list, when adjustment is not
            // suppressed and an item was already selected.
            bool haveCollectionChanged = IsCollectionChanged && !suppressSelectionAdjustment && _selectedItem != null;
            if (haveCollectionChanged)
            {
                ISelectableValue selection =
                    _items.FirstOrDefault(x => x.Id.Equals(_selectedItem.Id));
                if (selection == null)
                {
                    // Example: if the selected item was third in the old list and no new item
                    // shares its Id, the third new item is chosen, or the last one when the new
                    // list is shorter; an index of -1 also ends at the last item.
                    int index = BackupItems.ToList().IndexOf(BackupItems.FirstOrDefault(x => x.Equals(SelectedItem)));
                    // An empty new list leaves the old selection in place and writes nothing.
                    if (!_items.Any())
                    {
                        return;
                    }

                    selection = _items.ElementAtOrDefault(index) ?? _items.Last();
                }

                SetSelectedItem(selection);

                if (SelectedItem != null)
                {
                    // Writes the kept or substituted value so that the stored value follows the
                    // new list.
                    ValidateAndSetValue(SelectedItem);
                    return;
                }
            }
            else
            {
                // Matches by Value against the stored string, with an empty string as the
                // fallback. No validation runs here, and when nothing matches, the previous
                // selection stays because SetSelectedItem ignores null.
                SetSelectedItem(_items.FirstOrDefault(it => it.Value == _core.GetValue(string.Empty)));
            }
        }

        private void ValidateAndSetValue(ISelectableValue value)
        {
            if (value == null)
            {
                HasError = true;
            }
            else
            {
                HasError = !RaiseExternalValidationInvoked(value.Value, out _errorMessageOverride) ||
                           !_core.TrySetValue(value.Value);

                if (!HasError)
                {
                    RaiseValueAccepted(value.Value);
                }
            }

            // Raised for null as well, after ValueAccepted, and with the item rather than its
            // Value string.
            RaiseValueUpdated(value);
        }

        public override string this[string columnName]
            => columnName == nameof(SelectedItemIndex) && HasError
                ? ErrorMessage
                : null;

        public override string Error => this[nameof(SelectedItemIndex)];
    }
}
