/*
 * Backs a multi-select list: each source item is wrapped in a checkable node, and the stored value
 * is a comma-joined string of the values of the checked nodes. SyncSelectionState reads the value
 * from the core and checks the matching nodes with item events muted, or checks every node when
 * there is no value and the settings ask for select-all. A user toggle instead rebuilds the string
 * and assigns it, which validates it, writes it to the core and raises the update and accept
 * events. A summary lists the checked display names, or shows the all or none marker.
 */
namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.PropertyEditor.Core;
    using NormeRex.PlugIns.Interfaces.Desktop;

    internal class MultiSelectionBoundProperty : SelectionBoundProperty
    {
        /// <summary>
        /// Matched as a prefix among the semicolon-separated custom control settings; for example
        /// "A=1;SelectAllByDefault=true" yields true.
        /// </summary>
        private const string SelectAllByDefaultKey = "SelectAllByDefault=";

        private readonly bool _selectAllByDefault;
        private bool _suppressItemSelectionEvents;
        private string _selectedItems;
        private string _summary;
        private const string NoneText = "(None)";
        private const string AllText = "(All)";

        public MultiSelectionBoundProperty(PropertyMapperCore<string> core, BindingsCategory category, BindingsSelection selection)
            : base(core, category, selection)
        {
            _selectAllByDefault = ResolveSelectAllByDefault();
        }

        private string SelectedItems
        {
            get => _selectedItems;
            set
            {
                // A null value marks an error and keeps the previous string; ValueUpdated is still
                // raised with null, but ValueAccepted is not.
                if (value == null)
                {
                    HasError = true;
                }
                else
                {
                    _selectedItems = value;
                    // Validation runs before the core write, and the short-circuit skips the write
                    // when validation fails; either failure sets HasError and blocks the accept
                    // event.
                    HasError = !RaiseExternalValidationInvoked(value, out _errorMessageOverride) || !_core.TrySetValue(value);
                }
                RaiseValueUpdated(value);
                if (HasError)
                {
                    return;
                }
                RaiseValueAccepted(value);
            }
        }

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

        public override Type PropertyType => HasCustomClassEditor ? typeof(CustomClassEditorMarker) : typeof(IEnumerable<SelectableItem>);

        private bool ResolveSelectAllByDefault()
        {
            var settings = CustomControlSettings ?? "";
            var items = settings.Split(';');

            foreach (var item in items)
            {
                if (item.StartsWith(SelectAllByDefaultKey))
                {
                    // Only the first matching entry counts, and text that bool.TryParse rejects
                    // gives false.
                    return bool.TryParse(item.Substring(SelectAllByDefaultKey.Length), out var result) && result;
                }
            }
            return false;
        }

        public override object GetValue() => SelectedItems;

        public override void SetValue(object value)
        {
        }

        public override string GetValueSerialized()
            => _core.GetValueSerialized();

        protected override void SyncSelectionState(bool suppressSelectionAdjustment)
        {
            var value = _core.GetValue(null);
            _selectedItems = value;
            // Select-all applies only when the core returns null; an empty string is treated as a
            // stored value, not a missing one.
            var selectAll = value == null && _selectAllByDefault;

            // Muting stops OnIsSelectedChanged from writing a value back to the core while the
            // stored value is being copied onto the nodes.
            _suppressItemSelectionEvents = true;

            // Example: "a,c" splits into a and c, and only nodes whose values match one of them
            // exactly are checked.
            var checkedItems = (value ?? "").Split(',');
            foreach (var item in _items.OfType<CheckableItem>().Where(i => selectAll || checkedItems.Contains(i.Value)))
            {
                item.IsSelected = true;
            }

            _suppressItemSelectionEvents = false;

            UpdateSummary();
        }

        public override void UpdateCollection(IEnumerable<ISelectableItem> collection, bool suppressSelectionAdjustment = false)
        {
            foreach (var node in _items.OfType<CheckableItem>())
            {
                // Old nodes are detached first, so they no longer feed selection changes once the
                // list is replaced.
                node.IsSelectedChanged -= OnIsSelectedChanged;
            }

            var items = new List<CheckableItem>();
            // A null collection falls back to the default items.
            foreach (var item in collection ?? EnumerateDefaultItems())
            {
                var node = new CheckableItem(item);
                node.IsSelectedChanged += OnIsSelectedChanged;
                items.Add(node);
            }

            base.UpdateCollection(items, false);
        }

        private void OnIsSelectedChanged(CheckableItem sender, bool state)
        {
            if (_suppressItemSelectionEvents)
            {
                return;
            }

            UpdateSummary();

            // Example: with nodes a, b and c, checking c and then a gives "a,c", because the order
            // follows the list, not the clicks.
            SelectedItems = FormatValue(_items.OfType<CheckableItem>().Where(node => node.IsSelected));
        }

        private string FormatValue(IEnumerable<ISelectableItem> items)
            => string.Join(",", items.Select(i => i.Value));

        private void UpdateSummary()
        {
            var items = _items.OfType<CheckableItem>().Where(node => node.IsSelected).ToList();
            if (items.Any())
            {
                // Example: 3 of 3 checked shows the all marker; 2 of 3 shows their display names
                // joined by a comma and a space.
                Summary = items.Count == _items.Count
                    ? AllText
                    : string.Join(", ", items.Select(i => i.DisplayName));
            }
            else
            {
                Summary = NoneText;
            }
        }

        public override string this[string columnName]
        {
            get
            {
                if (columnName == nameof(SelectedItems))
                {
                    // Only the SelectedItems column reports an error, and Error reuses it, so
                    // data-error bindings see the message only for that column.
                    return HasError ? ErrorMessage : null;
                }
                return null;
            }
        }

        public override string Error => this[nameof(SelectedItems)];
    }
}
