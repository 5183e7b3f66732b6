/*
 * Edits two lists of resource references, one for this assay and one shared by all assays, each
 * held in a collection view model with its own read-only flag. The constructor copies the inputs
 * into observable collections and sets each group's read-only flag from security checks. It also
 * subscribes to each group's link-change event so the warning flag refreshes. When the lists are
 * read back for saving, blank rows are dropped and the remaining rows pass through CreateCopy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.Security.Common;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class ResourceReferenceEditorViewModel : AnalysisViewModelBase
    {
        private readonly ResourceReferencesCollectionViewModel[] resourceReferencesGroups;

        public ResourceReferenceEditorViewModel(IDependencyContainer container, IEnumerable<ResourceReferencesReference> protocolResourceReferences, IEnumerable<ResourceReferencesReference> commonResourceReferences) : base(container)
        {
            // The order matters: index 0 holds this assay's references and index 1 the shared
            // ones, as the Get methods expect. The shared group uses the security manager's
            // EditReferences check when enhanced security is enabled, and otherwise is read-only
            // unless the user is a Windows administrator.
            this.resourceReferencesGroups = new[]
            {
                new ResourceReferencesCollectionViewModel("This Assay", new ObservableCollection<ResourceReferencesReference>(protocolResourceReferences),!EnhancedSecurity.CanPerformOperation(Operations.EditReferences)),
                new ResourceReferencesCollectionViewModel("All Assays", new ObservableCollection<ResourceReferencesReference>(commonResourceReferences), EnhancedSecurity.IsEnabled ? !EnhancedSecurity.CanPerformOperation(Operations.EditReferences): !WinIdentity.IsWinAdmin()),
            };

            this.resourceReferencesGroups.ForEach(x => x.ResourcesHasLinksValueUpdated += ResourcesHasLinksValueUpdatedOn);
        }

        public IEnumerable<ResourceReferencesCollectionViewModel> ResourceReferencesGroups => this.resourceReferencesGroups;

        /// <summary>
        /// Saving is offered as long as at least one group is editable.
        /// </summary>
        public Boolean IsSaveEnabled => this.ResourceReferencesGroups.Any(x => !x.IsReadOnly);
        public Boolean IsWarningEnabled => this.ResourceReferencesGroups.Any(x => x.IsResourcesHasLinks);

        /// <summary>
        /// Detaches the handlers that the constructor attached, one per group.
        /// </summary>
        ~ResourceReferenceEditorViewModel()
        {
            this.resourceReferencesGroups.ForEach(x => x.ResourcesHasLinksValueUpdated -= ResourcesHasLinksValueUpdatedOn);
        }

        public IEnumerable<ResourceReferencesReference> ClearBlankRowCollection(IEnumerable<ResourceReferencesReference> collection)
        {
            // A row is kept when either its text or its link is non-empty. For example, an empty
            // text with the link "x" is kept, while a row with both null is dropped. The query is
            // deferred, so it reflects the collection as it is when enumerated.
            return collection.Where(x => !String.IsNullOrEmpty(x.Text) || !String.IsNullOrEmpty(x.Link)).Select(x => x.CreateCopy());
        }

        public IEnumerable<ResourceReferencesReference> GetValidProtocolResourceReferences()
        {
            return this.ClearBlankRowCollection(this.resourceReferencesGroups[0].ResourceReferences);
        }

        public IEnumerable<ResourceReferencesReference> GetValidCommonResourceReferences()
        {
            return this.ClearBlankRowCollection(this.resourceReferencesGroups[1].ResourceReferences);
        }

        /// <summary>
        /// The sender is ignored, because IsWarningEnabled is recomputed across both groups
        /// whichever one changed.
        /// </summary>
        private void ResourcesHasLinksValueUpdatedOn(ResourceReferencesCollectionViewModel sender, Object e)
        {
            this.RaisePropertyChanged(() => this.IsWarningEnabled);
        }
    }
}
