/*
 * Shared base for properties whose value is chosen from a list. It keeps an observable list of
 * choices and a string core that stores the chosen value. UpdateCollection swaps in a new list,
 * keeps the old one in BackupItems, and then calls the subclass's SyncSelectionState to match the
 * selection to the stored value. The constructor does this once, using the choices from the
 * selection definition.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal abstract class SelectionBoundProperty : BoundPropertyBase, ICollectionBinding
    {
        private readonly BindingsSelection _selection;
        protected readonly ObservableCollection<ISelectableValue> _items = new ObservableCollection<ISelectableValue>();
        protected readonly PropertyMapperCore<string> _core;
        /// <summary>
        /// True only when the latest UpdateCollection received an explicit list, false when it fell
        /// back to the defined choices.
        /// </summary>
        protected bool IsCollectionChanged;

        public SelectionBoundProperty(PropertyMapperCore<string> core, BindingsCategory category,
            BindingsSelection selection) : base(core?.Property, core?.Document, category)
        {
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _core = core ?? throw new ArgumentNullException(nameof(core));
            // This runs before the derived constructor body, so derived overrides of
            // UpdateCollection and SyncSelectionState see the derived class's own fields at their
            // default values.
            UpdateCollection(null);
        }

        public override string PropertyTypeDescription => _selection.Id;

        protected IEnumerable<ISelectableValue> BackupItems { get; set; }

        public IEnumerable<ISelectableBase> Items => _items;

        public string CollectionPropertyName => nameof(Items);

        public abstract string SelectedIndexPropertyName { get; }

        public override string GetValueSerialized() => _core.GetValueSerialized();

        public virtual void UpdateCollection(IEnumerable<ISelectableValue> collection,
            bool suppressSelectionAdjustment = false)
        {
            // Snapshot of the previous items, used by SingleSelectionBoundProperty to keep the
            // position of a selection that disappeared.
            BackupItems = _items.ToList();
            _items.Clear();
            _items.AddRange(collection ?? EnumerateDefaultItems());
            IsCollectionChanged = collection != null;
            SyncSelectionState(suppressSelectionAdjustment);
        }

        protected IEnumerable<ISelectableItem> EnumerateDefaultItems()
            => (_selection.Choice ?? Enumerable.Empty<BindingsSelectionChoice>())
            .Select(ch => new SelectableItem(ch.Value, ch.DisplayName, ch.Colour));

        protected abstract void SyncSelectionState(bool suppressSelectionAdjustment);
    }
}
