using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ImportWizard
{
    /// <summary>
    /// A wizard's list of choices (<see cref="Box{T}"/> items) of which one at most is chosen: choosing an item
    /// unchooses the others. The list tells of items added or removed and of a new choice.
    /// </summary>
    internal class ObservableList<T> : ObservableCollection<Box<T>>
    {
        public ObservableList()
        {
        }

        public ObservableList(IEnumerable<Box<T>> items)
        {
            foreach (var item in items)
                Add(item);
        }

        /// <summary>Raised when items are added or removed and when another item is chosen.</summary>
        public new event EventHandler<CollectionChangedArgs<T>> CollectionChanged;

        /// <summary>Raised when another item is chosen.</summary>
        public event EventHandler<CollectionChangedArgs<T>> SelectionChanged;

        /// <summary>The value of the item chosen; the default value when none is.</summary>
        public T GetSelected()
        {
            var selected = this.FirstOrDefault(item => item.IsSelected);
            return selected == null ? default(T) : selected.TargetObject;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Box<T> item in e.OldItems)
                    item.PropertyChanged -= OnItemPropertyChanged;
            if (e.NewItems != null)
                foreach (Box<T> item in e.NewItems)
                    item.PropertyChanged += OnItemPropertyChanged;

            base.OnCollectionChanged(e);
            CollectionChanged?.Invoke(this, new CollectionChangedArgs<T>(GetSelected()));
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (Box<T>)sender;
            if (e.PropertyName != nameof(Box<T>.IsSelected) || !item.IsSelected)
                return;

            foreach (var other in this.Where(other => other != item))
                other.IsSelected = false;

            var args = new CollectionChangedArgs<T>(item.TargetObject);
            CollectionChanged?.Invoke(this, args);
            SelectionChanged?.Invoke(this, args);
        }
    }

    /// <summary>
    /// What an <see cref="ObservableList{T}"/> tells of a change: the value chosen after it.
    /// </summary>
    internal class CollectionChangedArgs<T> : EventArgs
    {
        public CollectionChangedArgs(T newSelection)
        {
            NewSelection = newSelection;
        }

        public T NewSelection { get; }
    }

    /// <summary>
    /// Whether the item is the one chosen in its list (a wizard's radio choice).
    /// </summary>
    internal partial class Box<T> : INotifyPropertyChanged
    {
        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }
}
