/*
 * Wraps a collection of resource references for a view, offering commands to add an item, delete
 * an item and paste a link into an item. It forwards property changes of any subscribed item
 * through the ResourcesHasLinksValueUpdated event. The constructor sets up the commands and
 * subscribes to every item already in the collection. After each add or delete, subscriptions are
 * rebuilt over the current items. Deleting an item that had a link raises the same event, with
 * that link as the value.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.Common;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common;
using NormeRex.Data.Xml;
using System;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class ResourceReferencesCollectionViewModel : ViewModelBase
    {
        public ResourceReferencesCollectionViewModel(string title, ObservableCollection<ResourceReferencesReference> resourceReferences, bool isReadOnly)
        {
            Title = title;
            ResourceReferences = resourceReferences;
            IsReadOnly = isReadOnly;

            AddResourceReferenceCommand = new GalaSoft.MvvmLight.Command.RelayCommand(AddResourceReferenceCommandHandler);

            DeleteReferencesCommand = new GalaSoft.MvvmLight.Command.RelayCommand<ResourceReferencesReference>(DeleteReferencesCommandHandler);

            PasteLinkCommand = new GalaSoft.MvvmLight.Command.RelayCommand<ResourceReferencesReference>(PasteLinkCommandHandler);

            RegisterPropertyChangedEvents(true);
        }

        public string Title { get; set; }

        public ObservableCollection<ResourceReferencesReference> ResourceReferences { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// True when the collection holds at least one reference, despite the name; it is
        /// re-announced after each add and delete so bindings refresh.
        /// </summary>
        public bool IsResourcesEmpty => ResourceReferences.Count > 0;

        /// <summary>
        /// True when at least one reference has a non-empty Link; no change notification is raised
        /// for it here, so listeners rely on the event below.
        /// </summary>
        public bool IsResourcesHasLinks => ResourceReferences.Count(p => !string.IsNullOrEmpty(p.Link)) > 0;


        public RelayCommand AddResourceReferenceCommand { get; private set; }

        public RelayCommand<ResourceReferencesReference> PasteLinkCommand { get; private set; }

        public RelayCommand<ResourceReferencesReference> DeleteReferencesCommand { get; private set; } 

        public event Action<ResourceReferencesCollectionViewModel, object> ResourcesHasLinksValueUpdated;

        protected void RaiseIsResourcesHasLinksValueUpdated(object value)
        {
            // Copying the delegate to a local before the null check keeps a handler removed
            // between the check and the call from causing a null invocation.
            var capturedValue = ResourcesHasLinksValueUpdated;
            capturedValue?.Invoke(this, value);
        }

        /// <summary>
        /// Unsubscribes from the current items when the object is finalized.
        /// </summary>
        ~ResourceReferencesCollectionViewModel()
        {
            RegisterPropertyChangedEvents(false);
        }

        /// <summary>
        /// Removing the handler from every item first means repeated calls never subscribe an item
        /// twice; with add true, all current items are then subscribed.
        /// </summary>
        private void RegisterPropertyChangedEvents(bool add)
        {
            ResourceReferences.ForEach(p => p.PropertyChanged -= OnResourceReferenceOnPropertyChanged);

            if (add)
            {
                ResourceReferences.ForEach(p => p.PropertyChanged += OnResourceReferenceOnPropertyChanged);
            }
        }

        private void OnResourceReferenceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           // The event value here is the changed property name, not a link.
           RaiseIsResourcesHasLinksValueUpdated(e.PropertyName);
        }

        private void AddResourceReferenceCommandHandler()
        {
            ResourceReferences.Add(new ResourceReferencesReference());
            RaisePropertyChanged(() => IsResourcesEmpty);

            RegisterPropertyChangedEvents(true);
        }

        private void DeleteReferencesCommandHandler(ResourceReferencesReference resourceReferences)
        {
            var isRemoved = ResourceReferences.Remove(resourceReferences);
            RaisePropertyChanged(() => IsResourcesEmpty);
            RegisterPropertyChangedEvents(true);

            // A null argument raises nothing because of the null-conditional check.
            if (!string.IsNullOrEmpty(resourceReferences?.Link))
            {
                RaiseIsResourcesHasLinksValueUpdated(resourceReferences.Link);
            }
        }
        private void PasteLinkCommandHandler(ResourceReferencesReference resourceReferences)
        {
            if (resourceReferences != null)
            {
                resourceReferences.Link = System.Windows.Clipboard.GetText().Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            }
        }
    }
}
