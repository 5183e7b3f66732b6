/*
 * Backs a multi-choice list: each choice is wrapped in a CheckableItem, and the values of ticked
 * items are stored through the string core as one CSV string. Ticking an item reaches
 * OnIsSelectedChanged, which rebuilds Summary and CheckAll and saves the CSV through
 * SelectedItems. Setting CheckAll ticks or unticks all checkable items in one pass.
 * _suppressItemSelectionEvents is raised around bulk changes so that item handlers and CheckAll do
 * not feed back into each other. Options are read from CustomControlSettings as
 * semicolon-separated key=value entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal class MultiSelectionBoundProperty : SelectionBoundProperty
    {
        /// <summary>
        /// The text after the key is parsed with bool.TryParse; a value that fails to parse counts
        /// as false.
        /// </summary>
        private const string SelectAllByDefaultKey = "SelectAllByDefault=";
        private const string CheckAllVisibleKey = "CheckAllVisible=";

        private bool _selectAllByDefault;
        private bool _checkAllVisible;
        private bool _suppressItemSelectionEvents;
        private string _selectedItems;
        private string _summary;
        /// <summary>
        /// Null until the first UpdateSummary; after that, true when every checkable item is ticked
        /// (including when there are none), false otherwise.
        /// </summary>
        private bool? _checkAll;

        public MultiSelectionBoundProperty(PropertyMapperCore<string> core, BindingsCategory category,
            BindingsSelection selection)
            : base(core, category, selection)
        {
            ResolveSettings();
            // The argument has no effect, because this override ignores
            // suppressSelectionAdjustment.
            SyncSelectionState(false);
        }

        private string SelectedItems
        {
            get => _selectedItems;
            set
            {
                // A null value is not stored: HasError is set, and _selectedItems keeps its old
                // content, but ValueUpdated still fires with null.
                if (value == null)
                {
                    HasError = true;
                }
                else
                {
                    _selectedItems = value;
                    HasError = !RaiseExternalValidationInvoked(value, out _errorMessageOverride) ||
                               !_core.TrySetValue(value);
                }

                RaiseValueUpdated(value);

                if (!HasError)
                {
                    RaiseValueAccepted(value);
                }
            }
        }

        public override string SelectedIndexPropertyName => nameof(SelectedItems);

        public string Summary
        {
            get => _summary;
            private set
            {
                if (_summary == value)
                {
                    return;
                }

                _summary = value;
                RaisePropertyChanged(nameof(Summary));
            }
        }

        public bool? CheckAll
        {
            get => _checkAll;
            set
            {
                if (_checkAll == value)
                {
                    return;
                }

                _checkAll = value;
                // While suppression is on, CheckAll only mirrors item state computed by
                // UpdateCheckAllProperty. Only an unsuppressed true or false is pushed down to the
                // items; null is stored without touching them.
                if (!_suppressItemSelectionEvents && value.HasValue)
                {
                    UpdateAllItemsSelection(value);
                }

                RaisePropertyChanged(nameof(CheckAll));
            }
        }

        public bool CheckAllVisible
        {
            get => _checkAllVisible;
            set
            {
                _checkAllVisible = value;
                RaisePropertyChanged(nameof(CheckAllVisible));
            }
        }

        public override Type PropertyType
            => HasCustomClassEditor
                ? typeof(CustomClassEditorMarker)
                : typeof(IEnumerable<SelectableItem>);

        /// <summary>
        /// Runs from the constructor after the base constructor has already built and synced the
        /// items, so the constructor syncs them again once _selectAllByDefault is known.
        /// </summary>
        private void ResolveSettings()
        {
            // Example: "SelectAllByDefault=true;CheckAllVisible=false" sets _selectAllByDefault to
            // true and CheckAllVisible to false; entries with other keys are ignored.
            foreach (string s in (CustomControlSettings ?? "").Split(';'))
            {
                if (s.StartsWith(SelectAllByDefaultKey))
                {
                    _selectAllByDefault = ResolveProperty(SelectAllByDefaultKey, s);
                }

                if (s.StartsWith(CheckAllVisibleKey))
                {
                    CheckAllVisible = ResolveProperty(CheckAllVisibleKey, s);
                }
            }
        }

        private bool ResolveProperty(string key, string setting)
            => bool.TryParse(setting.Substring(key.Length), out bool result) && result;

        public override object GetValue() => SelectedItems;

        public override void SetValue(object value)
        {
        }

        public override string GetValueSerialized() => _core.GetValueSerialized();

        protected override void SyncSelectionState(bool suppressSelectionAdjustment)
        {
            // Only ticks items whose Value appears in the stored list; items that are not listed
            // keep whatever state they already had.
            string[] selectedItemNames = ParseSelectedItemNames().ToArray();
            IEnumerable<CheckableItem> checkableItems = _items
                .OfType<CheckableItem>()
                .Where(i => selectedItemNames.Contains(i.Value));
            // Suppression keeps each tick from reaching OnIsSelectedChanged and writing the CSV
            // back while the stored value is only being read.
            _suppressItemSelectionEvents = true;
            ChangeItemsSelection(checkableItems, true);
            UpdateSummary();
            _suppressItemSelectionEvents = false;
        }

        private IEnumerable<string> ParseSelectedItemNames()
        {
            // Refreshes the _selectedItems field directly, bypassing the SelectedItems setter, so
            // nothing is validated or written here.
            string valueSerialized = _core.GetValue(null);
            _selectedItems = valueSerialized;
            // Only an absent stored value (null) triggers select-all; any stored string, even an
            // empty one, goes to the CSV reader instead.
            if (valueSerialized == null && _selectAllByDefault)
            {
                return _items.Select(x => x.Value);
            }

            return CsvFormatter.ReadCsvToStrings(valueSerialized);
        }

        private void UpdateAllItemsSelection(bool? value)
        {
            if (_suppressItemSelectionEvents || !value.HasValue)
            {
                return;
            }

            // Per-item events raised by ChangeItemsSelection are ignored, and the full selection
            // is then written once by SaveSelectedItems.
            _suppressItemSelectionEvents = true;
            ChangeItemsSelection(_items.OfType<CheckableItem>(), value.Value);
            UpdateSummary();
            SaveSelectedItems();
            _suppressItemSelectionEvents = false;
        }

        private void ChangeItemsSelection(IEnumerable<CheckableItem> items, bool isSelected)
            => items.ForEach(x => x.IsSelected = isSelected);

        /// <summary>
        /// CheckAll is set with suppression on so that its setter does not tick or untick items.
        /// The flag is cleared afterwards even if a caller had set it, so the flag is already off
        /// when UpdateSummary returns inside a bulk change.
        /// </summary>
        private void UpdateCheckAllProperty()
        {
            bool checkAll = _items.OfType<CheckableItem>().All(i => i.IsSelected);
            _suppressItemSelectionEvents = true;
            CheckAll = checkAll;
            _suppressItemSelectionEvents = false;
        }

        /// <summary>
        /// Handlers are detached from the old wrappers and attached to new CheckableItem wrappers,
        /// so only the current list reports ticks; a null collection falls back to the choices in
        /// the selection definition.
        /// </summary>
        public override void UpdateCollection(IEnumerable<ISelectableValue> collection,
            bool suppressSelectionAdjustment = false)
        {
            foreach (CheckableItem checkableItem in _items.OfType<CheckableItem>())
            {
                checkableItem.IsSelectedChanged -= OnIsSelectedChanged;
            }

            var items = new List<CheckableItem>();
            foreach (ISelectableValue item in collection ?? EnumerateDefaultItems())
            {
                CheckableItem checkableItem = CheckableItem.Create(item);
                checkableItem.IsSelectedChanged += OnIsSelectedChanged;
                items.Add(checkableItem);
            }

            // The base method replaces _items and calls SyncSelectionState; because a non-null
            // list is always passed, IsCollectionChanged becomes true even when the defaults were
            // used.
            base.UpdateCollection(items);
        }

        /// <summary>
        /// Runs on each single tick unless a bulk change is in progress: it rebuilds Summary and
        /// CheckAll, then writes the new CSV.
        /// </summary>
        private void OnIsSelectedChanged(CheckableItem sender, bool state)
        {
            if (_suppressItemSelectionEvents)
            {
                return;
            }

            UpdateSummary();
            SaveSelectedItems();
        }

        /// <summary>
        /// Example: with the items valued A and C ticked, the CSV of A and C is assigned to
        /// SelectedItems, which validates it and stores it through the core.
        /// </summary>
        private void SaveSelectedItems()
            => SelectedItems = FormatValue(_items.OfType<CheckableItem>().Where(node => node.IsSelected));

        private string FormatValue(IEnumerable<ISelectableItem> items)
            => CsvFormatter.ConvertToCsv(items.Select(i => i.Value));

        private void UpdateSummary()
        {
            Summary = SelectionSummaryBuilder.Build(_items.OfType<CheckableItem>().ToList());
            UpdateCheckAllProperty();
        }

        /// <summary>
        /// Errors are reported against SelectedItems, the name exposed by
        /// SelectedIndexPropertyName, instead of Value.
        /// </summary>
        public override string this[string columnName] => columnName == SelectedIndexPropertyName && HasError
            ? ErrorMessage
            : null;

        public override string Error => this[SelectedIndexPropertyName];
    }
}
