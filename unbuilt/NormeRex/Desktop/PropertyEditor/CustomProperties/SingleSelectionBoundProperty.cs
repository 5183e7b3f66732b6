/*
 * Tracks one selected item from the choice list, exposes it also as an index into that list, and
 * writes the chosen item's Value string through the core. Choosing an item first validates and
 * writes it, then stores it and raises change notifications for both SelectedItem and
 * SelectedItemIndex. When the base class replaces the item list, SyncSelectionState either carries
 * the old selection over to the new list or picks the item whose Value matches the stored document
 * value.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Core;
using NormeRex.PlugIns.Interfaces.Desktop;
using System;
using System.Linq;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    sealed class SingleSelectionBoundProperty : SelectionBoundProperty
    {
        private ISelectableItem _selectedItem;

        public SingleSelectionBoundProperty(PropertyMapperCore<string> core, BindingsCategory category, BindingsSelection selection)
            : base(core, category, selection)
        { }

        public ISelectableItem SelectedItem
        {
            get { return _selectedItem; }
            private set
            {
                // Validation and writing happen before the item is stored, so a rejected item is
                // still selected, with HasError set. A null item sets HasError but leaves the
                // previous selection in place.
                ValidateAndSetValue(value);
                SetSelectedItem(value);
            }
        }

        private void SetSelectedItem(ISelectableItem item)
        {
            // Null never clears the selection; it is simply ignored.
            if (item == null) return;

            _selectedItem = item;
            RaisePropertyChanged("SelectedItem");
            RaisePropertyChanged("SelectedItemIndex");
        }

        public int SelectedItemIndex
        {
            // Returns -1 when nothing is selected or the selected item is not in the current list.
            get { return _items.IndexOf(SelectedItem); }
            set
            {
                // Out-of-range indexes, including -1, are ignored.
                if (value > -1 && value < _items.Count)
                    SelectedItem = _items[value];
            }
        }

        public override Type PropertyType
        {
            get
            {
                return HasCustomClassEditor
                    ? typeof(CustomClassEditorMarker)
                    : typeof(SelectableItem);
            }
        }


        public override object GetValue()
        {
            return SelectedItem;
        }

        public override void SetValue(object value)
        {
        }

        protected override void SyncSelectionState(bool suppressSelectionAdjustment)
        {
            // Carry-over applies only when an explicit collection was loaded, adjustment is not
            // suppressed and something was already selected; otherwise the selection is re-read
            // from the document.
            if (IsCollectionChanged && !suppressSelectionAdjustment && _selectedItem != null)
            {
                // Matches by display name, since the item instances in the new list are different
                // objects.
                var newItem = _items.FirstOrDefault(x => x.DisplayName == _selectedItem.DisplayName);
                if (newItem == null)
                {
                    // Falls back to the old position. With old names A, B, C, B selected and new
                    // items X, Y, Z, the index is 1, and 2 > 1 picks Y. With new items X, Y, the
                    // test 1 > 1 fails and the last item, Y, is taken.
                    var indx = BackupItems.ToList().IndexOf(BackupItems.FirstOrDefault(x => x == SelectedItem.DisplayName));
                    newItem = _items.Count - 1 > indx
                        ? _items[indx]
                        : _items.LastOrDefault();
                }
                SetSelectedItem(newItem);
                if (SelectedItem != null)
                {
                    // The carried-over item is written back to the document, because its Value may
                    // differ from the old item's.
                    ValidateAndSetValue(SelectedItem);

                    return;
                }
            }
            else
            {
                // Selects the item whose Value equals the stored string, or the empty string if
                // unset. If none matches, SetSelectedItem ignores the null and the previous
                // selection stays.
                SetSelectedItem(_items.FirstOrDefault(it => it.Value == _core.GetValue("")));
            }
        }

        private void ValidateAndSetValue(ISelectableItem value)
        {
            if (value != null)
            {
                HasError =
                    // Validate value with external callback
                    !RaiseExternalValidationInvoked(value.Value, out _errorMessageOverride)

                    || !_core.TrySetValue(value.Value);
                if (!HasError)
                {
                    RaiseValueAccepted(value.Value);
                }
            }
            else HasError = true;
            // Raised with the item object itself rather than its Value string, and also when the
            // item is null.
            RaiseValueUpdated(value);
        }

        #region IDataErrorInfo implementation

        public override string this[string columnName]
        {
            get
            {
                // Only the SelectedItemIndex binding reports errors, and only while HasError is
                // set.
                if (columnName == "SelectedItemIndex")
                {
                    if (!HasError)
                        return null;
                    return ErrorMessage;
                }
                return null;
            }
        }
        public override string Error
        {
            get
            {
                // Error mirrors the message reported for SelectedItemIndex.
                return this[@"SelectedItemIndex"];
            }
        }

        #endregion

    }
}
