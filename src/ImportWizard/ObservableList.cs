using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ImportWizard
{
    /// <summary>
    /// A wizard's list of items of which one is chosen (the import targets, the export formats). A group's
    /// inner values are offered each as an item of its own, under the group's description.
    /// </summary>
    internal class ObservableList<T> : IEnumerable<Box<T>>
    {
        private readonly List<Box<T>> _items = new List<Box<T>>();

        public ObservableList()
        {
        }

        public ObservableList(IEnumerable<Box<T>> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Raised when an item becomes the chosen one; its value is the new selection.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<T>> SelectionChanged;

        /// <summary>
        /// Raised when an item is added or becomes the chosen one.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<T>> CollectionChanged;

        public void Add(Box<T> item)
        {
            var group = item as BoxGroup<T>;
            if (group != null)
            {
                foreach (var inner in group.InnerTargets ?? Enumerable.Empty<T>())
                {
                    AddItem(new Box<T> { Description = group.Description, TargetObject = inner });
                }
            }
            else
            {
                AddItem(item);
            }
            CollectionChanged?.Invoke(this, new CollectionChangedArgs<T>(GetSelected()));
        }

        /// <summary>
        /// The chosen item's value, or the default when none is chosen.
        /// </summary>
        public T GetSelected()
        {
            var selected = _items.FirstOrDefault(item => item.IsSelected);
            return selected != null ? selected.TargetObject : default(T);
        }

        public IEnumerator<Box<T>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void AddItem(Box<T> item)
        {
            _items.Add(item);
            item.PropertyChanged += OnItemPropertyChanged;
            if (item.IsSelected)
            {
                Select(item);
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (Box<T>) sender;
            if (e.PropertyName == nameof(Box<T>.IsSelected) && item.IsSelected)
            {
                Select(item);
            }
        }

        private void Select(Box<T> item)
        {
            foreach (var other in _items.Where(other => other != item))
            {
                other.IsSelected = false;
            }
            var args = new CollectionChangedArgs<T>(item.TargetObject);
            SelectionChanged?.Invoke(this, args);
            CollectionChanged?.Invoke(this, args);
        }
    }

    /// <summary>
    /// An item of a wizard's list that holds several values (an import target collection's inner targets).
    /// </summary>
    internal class BoxGroup<T> : Box<T>
    {
        public List<T> InnerTargets { get; set; }
    }

    /// <summary>
    /// What changed in an <see cref="ObservableList{T}"/>: the value now chosen.
    /// </summary>
    internal class CollectionChangedArgs<T> : EventArgs
    {
        public CollectionChangedArgs(T newSelection)
        {
            NewSelection = newSelection;
        }

        public T NewSelection { get; }
    }
}
