/*
 * Serves as a base for analysis view models, giving subclasses access to services from a
 * dependency container and shortcuts into the assay protocol data hub. The hub is resolved once,
 * at construction, and kept. Every service property calls Resolve each time it is read and returns
 * whatever the container yields at that moment. The layout, container and measurement shortcuts
 * read through the stored hub on each access, so they follow its current layout.
 */
using System;
using GalaSoft.MvvmLight;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Signatures;
using NormeRex.Security.Common;
using NormeRex.Types;
using NormeRex.Desktop.Analysis.Core;


using ILocalSettingsProvider = NormeRex.PlugIns.Configuration.ILocalSettingsProvider;
using IMessageBoxManager = NormeRex.PlugIns.Desktop.IMessageBoxManager;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class AnalysisViewModelBase : ViewModelBase, IHasProgressNotification
    {
        private readonly IDependencyContainer container;
        private readonly AssayProtocolDataHub plateDataHub;

        protected AnalysisViewModelBase(IDependencyContainer container)
        {
            // Rejected at construction because every property here depends on the container.
            if (container == null)
                throw new ArgumentNullException("container");
            this.container = container;
            // Resolved only once, so later changes to the container's registration do not change
            // DataHub.
            this.plateDataHub = container.Resolve<AssayProtocolDataHub>();
        }

        public IDependencyContainer Container => container;

        public ILocalSettingsProvider LocalSettingsProvider => Container.Resolve<ILocalSettingsProvider>();

        protected ISecurityManagerClient EnhancedSecurity => Container.Resolve<ISecurityManagerClient>();

        protected PackageContent Package => Container.Resolve<PackageContent>();

        protected IAssayData AssayData => Container.Resolve<IAssayData>();

        protected ILog Log => Container.Resolve<ILog>();

        protected IContextHelp ContextHelp => Container.Resolve<IContextHelp>();

        protected IProtocolOperationsPermissions Permissions => Container.Resolve<IProtocolOperationsPermissions>();

        protected INotificationService PopupNotificationService => Container.Resolve<INotificationService>();

        protected IMessageBoxManager MessageBoxManager => Container.Resolve<IMessageBoxManager>();

        /// <summary>
        /// Public, unlike most services here, so code outside the subclass can read progress
        /// through IHasProgressNotification.
        /// </summary>
        public IProgressNotification ProgressNotification => Container.Resolve<IProgressNotification>();

        protected ILicenseFeatures LicenseFeatures => Container.Resolve<ILicenseFeatures>();

        protected AssayProtocolDataHub DataHub => plateDataHub;

        /// <summary>
        /// The type is spelled out in full because the property shares the name Layout with the
        /// type imported through the static using.
        /// </summary>
        protected NormeRex.Data.Layout.LayoutDetails.Layout Layout => DataHub.Layout.CurrentLayout;

        protected Containers<Double> Containers => DataHub.Layout.ActiveContainerCollection;

        protected SupportedMeasurements Measurements => DataHub.Measurements;

        /// <summary>
        /// Taken from the hub's layout, not from the Containers collection, so the two are read
        /// separately.
        /// </summary>
        protected Int32 ContainerCount => DataHub.Layout.ContainerCount;
    }
}
