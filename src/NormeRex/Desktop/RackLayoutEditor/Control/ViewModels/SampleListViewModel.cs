/*
 * Keeps a list of samples for binding. Each SampleViewModel is wrapped in a SampleEditorViewModel
 * tied to the one SampleTypesViewModel passed in at construction. Enumerating yields the wrappers,
 * but lookup, removal, the indexer and ToSampleList all take or return the underlying samples.
 * Every change to the inner ObservableCollection is raised again as this object's own
 * CollectionChanged, so a view can treat it as an observable collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GalaSoft.MvvmLight;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ViewModels
{
    class MainGridCollection : ViewModelBase, IEnumerable<SampleEditorViewModel>, INotifyCollectionChanged
    {
        readonly System.Collections.ObjectModel.ObservableCollection<SampleEditorViewModel> _observableCollection;
        readonly SampleTypesViewModel _mainGridViewModel;

        public MainGridCollection(SampleTypesViewModel mainGridViewModel)
        {
            _mainGridViewModel = mainGridViewModel;
            _observableCollection = new System.Collections.ObjectModel.ObservableCollection<SampleEditorViewModel>();
            // Without this subscription, adds, inserts, removals and clears would never reach
            // CollectionChanged listeners.
            _observableCollection.CollectionChanged += ChildChanged;
        }

        public SampleTypesViewModel MainGridViewModel => _mainGridViewModel;

        public IEnumerator<SampleEditorViewModel> GetEnumerator()
        {
            return _observableCollection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void AddSample(SampleViewModel item)
        {
            _observableCollection.Add(new SampleEditorViewModel(item, _mainGridViewModel));
        }

        public void ClearSamples()
        {
            _observableCollection.Clear();
        }


        /// <summary>
        /// Matches wrappers by comparing their Sample with == against the given sample.
        /// </summary>
        public bool ContainsSample(SampleViewModel item)
        {
            return _observableCollection.Any(x => x.Sample == item);
        }

        public bool TryRemoveSample(SampleViewModel item)
        {
            // An absent sample returns false before any index search, and any exception thrown by
            // the removal is also reported as false rather than propagated.
            if (!ContainsSample(item)) return false;
            try
            {
                RemoveSampleAt(IndexOfSample(item));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int Count => _observableCollection.Count;

        /// <summary>
        /// If the same sample is wrapped more than once, only the first wrapper's index is
        /// returned; for example, with the sample at positions 1 and 3, the result is 1.
        /// </summary>
        public int IndexOfSample(SampleViewModel item)
        {
            if (ContainsSample(item))
                return _observableCollection.IndexOf(_observableCollection.First(v=>v.Sample==item));
            return -1;
        }

        public void InsertSample(int index, SampleViewModel item)
        {
            _observableCollection.Insert(index, new SampleEditorViewModel(item, _mainGridViewModel));
        }

        public void RemoveSampleAt(int index)
        {
            _observableCollection.RemoveAt(index);
        }

        public SampleViewModel this[int index]
        {
            get => _observableCollection[index].Sample;
            // Assigns the sample inside the existing wrapper rather than replacing the wrapper, so
            // the inner collection raises no CollectionChanged for this.
            set => _observableCollection[index].Sample = value;
        }

        public List<SampleViewModel> ToSampleList()
        {
            var ret = new List<SampleViewModel>();
            foreach (var d in _observableCollection)
            {
                ret.Add(d.Sample);
            }
            return ret;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Forwards the original event args unchanged, but with this object as sender instead of
        /// the inner collection.
        /// </summary>
        void ChildChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            handler?.Invoke(this, e);
        }
    }
}
