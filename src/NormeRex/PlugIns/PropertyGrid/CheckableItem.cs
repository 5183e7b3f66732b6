/*
 * Wraps a selectable value or item in a checkable entry whose IsSelected flag notifies listeners
 * through two events. The constructors copy the value, display name and, where present, the colour
 * from an existing selectable, and Create picks the richest constructor its input supports.
 * Setting IsSelected to a new value raises PropertyChanged first and then IsSelectedChanged, while
 * assigning the current value raises neither.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NormeRex.PlugIns.PropertyGrid
{
    public class CheckableItem : SelectableItem, ICheckableItem, INotifyPropertyChanged
    {
        private bool _isSelected;

        public CheckableItem(ISelectableValue core)
            : this(core.Value, core.DisplayName) { }

        public CheckableItem(ISelectableItem core)
            : this(core.Value, core.DisplayName, core.Colour) { }

        public CheckableItem(string value, string displayName = null, string color = null)
            : base(value, displayName, color) { }

        /// <summary>
        /// ISelectableItem is tested before ISelectableValue because an item is also a value, and
        /// the value constructor passes no colour. Any other ISelectableBase falls back to its
        /// DisplayName, which then serves as both value and display name.
        /// </summary>
        public static CheckableItem Create(ISelectableBase selectable)
        {
            var item = selectable as ISelectableItem;
            if (item != null)
            {
                return new CheckableItem(item);
            }
            var selectableVal = selectable as ISelectableValue;
            if (selectableVal != null)
            {
                return new CheckableItem(selectableVal);
            }
            return new CheckableItem(selectable.DisplayName);
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged();
                OnIsSelectedChanged(value);
            }
        }

        public event Action<CheckableItem, bool> IsSelectedChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnIsSelectedChanged(bool value)
        {
            IsSelectedChanged?.Invoke(this, value);
        }

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
