/*
 * ObservableCollection that keeps a second collection, FilteredSource, holding the items that pass
 * Filter. Any change to the items or to Filter clears and refills that second collection from
 * scratch.
 */
namespace NormeRex
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using NormeRex.Common;

    public sealed class FilterableObservableCollection<T> : ObservableCollection<T>
    {
        private Func<T, bool> filter;

        private readonly ObservableCollection<T> filteredSource = new ObservableCollection<T>();

        public FilterableObservableCollection()
        {
            this.CollectionChanged += (sender, e) => this.UpdateFilteredCollection();
        }

        public IEnumerable<T> FilteredSource => this.filteredSource;

        public Func<T, bool> Filter
        {
            get => this.filter;
            set
            {
                this.filter = value;
                this.UpdateFilteredCollection();
            }
        }

        public void UpdateFilteredCollection()
        {
            this.filteredSource.Clear();
            // A null filter copies every item, so FilteredSource then mirrors the full collection.
            this.filteredSource.AddRange(this.filter == null ? this : this.Where(this.filter));
        }
    }
}
