/*
 * Wraps a MultiSelectionManager as a bindable view model, passing SelectedItems and Summary
 * through to it and exposing its Items. The constructor subscribes to the manager's
 * IsSelectedChanged. Each such change re-raises notifications for Summary, SelectedItems and Items
 * and then fires UpdateTypes, which owners such as SampleLabelViewModel relay further.
 * UpdateCollection loads the new items before it recomputes the summary.
 */
using System;
using System.Collections.Generic;
using NormeRex.PlugIns.PropertyGrid;
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Editors;

namespace NormeRex.Desktop.Controls
{
    public class CustomMultiSelectionProperty : ViewModelBase
    {
        private Action _updateTypes;
        private readonly MultiSelectionManager _selectionProperty = new MultiSelectionManager();

        public CustomMultiSelectionProperty()
        {
            _selectionProperty.IsSelectedChanged += _selectionProperty_IsSelectedChanged;
        }

        void _selectionProperty_IsSelectedChanged()
        {
            this.RaisePropertyChanged(() => this.Summary);
            this.RaisePropertyChanged(() => this.SelectedItems);
            this.RaisePropertyChanged(() => this.Items);

            this.OnUpdateTypes();
        }

        public string SelectedItems
        {
            get { return _selectionProperty.SelectedItems; }
            set
            {
                _selectionProperty.SelectedItems = value;
                this.RaisePropertyChanged(() => this.SelectedItems);
            }
        }

        public string Summary
        {
            get { return _selectionProperty.Summary; }
            set
            {
                _selectionProperty.Summary = value;
                this.RaisePropertyChanged(() => this.Summary);
            }
        }

        public IEnumerable<ISelectableItem> Items
        {
            get { return _selectionProperty.Items; }
        }

        /// <summary>
        /// Explicit accessors keep subscribers in the private delegate that OnUpdateTypes invokes.
        /// </summary>
        public event Action UpdateTypes
        {
            add { _updateTypes += value; }
            remove { _updateTypes -= value; }
        }

        public void UpdateCollection(IEnumerable<ISelectableItem> collection)
        {
            _selectionProperty.UpdateCollection(collection);
            _selectionProperty.UpdateSummary();
        }

        private void OnUpdateTypes()
        {
            // Copying the delegate first means an unsubscribe from another thread between the null
            // check and the call cannot cause a NullReferenceException; with no subscribers
            // nothing happens.
            var handler = _updateTypes;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
