/*
 * View model that exposes a MultiSelectionManager's items, selected-item text and summary to data
 * binding. Setters and UpdateCollection write through to the manager and raise change
 * notifications. When the manager reports a selection change, all three properties are
 * re-announced and the UpdateTypes event fires.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.Desktop.Editors;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    public class CustomMultiSelectionProperty : ViewModelBase
    {
        private readonly MultiSelectionManager mManager = new MultiSelectionManager();

        public CustomMultiSelectionProperty()
        {
            // Subscribing once per instance routes each selection change from the manager into
            // notifications and UpdateTypes.
            this.mManager.IsSelectedChanged += nManager_IsSelectedChanged;
        }

        private void nManager_IsSelectedChanged()
        {
            RaisePropertyChanged(() => Summary);
            RaisePropertyChanged(() => SelectedItems);
            RaisePropertyChanged(() => Items);

            // UpdateTypes listeners run after the property notifications, so they read refreshed
            // values.
            OnUpdateTypes();
        }


        public string SelectedItems
        {
            get { return this.mManager.SelectedItems; }
            set
            {
                this.mManager.SelectedItems = value;
                RaisePropertyChanged(() => SelectedItems);
            }
        }

        public string Summary
        {
            get { return this.mManager.Summary; }
            set
            {
                this.mManager.Summary = value;
                RaisePropertyChanged(() => Summary);
            }
        }

        public IEnumerable<ISelectableItem> Items
        {
            get { return this.mManager.Items; }
        }

        public void UpdateCollection(IEnumerable<ISelectableItem> collection)
        {
            this.mManager.UpdateCollection(collection);
            // Recomputes the summary for the new collection before Summary is announced below.
            this.mManager.UpdateSummary();
            RaisePropertyChanged(() => Items);
            RaisePropertyChanged(() => Summary);
            RaisePropertyChanged(() => SelectedItems);
        }

        public event Action UpdateTypes;

        private void OnUpdateTypes()
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if
            // the last handler unsubscribes in between.
            var handler = this.UpdateTypes;
            if (handler == null)
            {
                return;
            }
            handler();
        }
    }
}
