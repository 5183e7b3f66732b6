/*
 * Serves as the base for properties whose string value is picked from a list of choices held in an
 * observable collection. UpdateCollection records the old display names in BackupItems and
 * replaces the items with the given collection, or with items built from the selection's choices
 * when none is given. It then sets IsCollectionChanged and asks the subclass, through
 * SyncSelectionState, to realign its selection. The constructor loads the default choices this
 * way, so the subclass override runs before the subclass constructor body.
 */
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Core;
using NormeRex.PlugIns.Interfaces.Desktop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    abstract class SelectionBoundProperty : BoundPropertyBase
    {
        private readonly BindingsSelection _selection;
        protected readonly PropertyMapperCore<string> _core;
        protected bool IsCollectionChanged;

        protected abstract void SyncSelectionState(bool suppressSelectionAdjustment);

        protected readonly ObservableCollection<ISelectableItem> _items
            = new ObservableCollection<ISelectableItem>();

        public SelectionBoundProperty(PropertyMapperCore<string> core, BindingsCategory category, BindingsSelection selection)
        : base(core?.Property, core?.Document, category)
        {
            _selection = selection;
            if (core == null) throw new ArgumentNullException("core");
            if (selection == null) throw new ArgumentNullException("selection");

            _core = core;

            // Passing null loads the default choices and leaves IsCollectionChanged false.
            UpdateCollection(null, suppressSelectionAdjustment: false);
        }


        public override string PropertyTypeDescription
        {
            // The selection's Id serves as the type description shown in the editor.
            get { return _selection.Id; }
        }

        protected IEnumerable<string> BackupItems { get; set; }

        public IEnumerable<ISelectableItem> Items
        {
            get { return _items; }
        }


        public override string GetValueSerialized()
        {
            return _core.GetValueSerialized();
        }
        public virtual void UpdateCollection(IEnumerable<ISelectableItem> collection,
            bool suppressSelectionAdjustment = false)
        {

            // Display names of the old items are captured before clearing, so a subclass can find
            // where its previous selection stood.
            BackupItems = _items.Select(x => x.DisplayName).ToList();
            _items.Clear();
            _items.AddRange(collection ?? EnumerateDefaultItems());
            // True only for an explicit collection; reloading the defaults counts as no change.
            IsCollectionChanged = collection != null;

            SyncSelectionState(suppressSelectionAdjustment);
        }

        protected IEnumerable<ISelectableItem> EnumerateDefaultItems()
        {
            var choices = _selection.Choice;
            // A selection with no choices yields an empty list. Items are built by Select each
            // time the sequence is enumerated.
            return (choices ?? Enumerable.Empty<BindingsSelectionChoice>())
                .Select(ch => new SelectableItem(ch.Value, ch.DisplayName, ch.Colour));
        }
        #region Nested type: SelectableItem

        internal class SelectableItem : ISelectableItem
        {
            /// <summary>
            /// Shared across instances, and used only to test whether a colour string can be parsed
            /// as a brush.
            /// </summary>
            private static readonly BrushConverter _brushConverter = new BrushConverter();

            public SelectableItem(string value, string displayName)
            {
                Value = value;
                // A null or empty display name falls back to the value, so "red" with no display
                // name is shown as "red".
                DisplayName = string.IsNullOrEmpty(displayName) ? value : displayName;
            }

            public SelectableItem(string value, string displayName, string colour) : this(value, displayName)
            {
                // HasColour is false for null or unparseable colour strings, but Colour keeps the
                // raw string either way.
                HasColour = colour != null && _brushConverter.IsValid(colour);
                Colour = colour;
            }

            public string Value { get; }
            public string DisplayName { get; }
            public bool HasColour { get; }
            public string Colour { get; }
        }

        #endregion
    }
}
