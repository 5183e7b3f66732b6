/*
 * Gives analysis wizard steps protected access to shared desktop services held in the dependency
 * container. The data hub is resolved once at construction and cached. Every other property calls
 * Container.Resolve each time it is read, so what it returns follows the container's registration
 * at that moment.
 */
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Notifications;
using NormeRex.Macro.Desktop;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class WizardStepViewModelBase : Desktop.Dialogs.WizardStepViewModelBase
    {
        private readonly AssayProtocolDataHub dataHub;

        protected WizardStepViewModelBase(IDependencyContainer container)
            : base(container)
        {
            // The hub is resolved before any property can be read, so DataHub never touches the
            // container after construction.
            dataHub = container.Resolve<AssayProtocolDataHub>();
        }

        protected AssayProtocolDataHub DataHub
        {
            get { return dataHub; }
        }

        protected PackageContent Package
        {
            // This is not cached: each read of this property or the ones after it resolves again,
            // so code that needs one instance across several uses should read it once into a
            // local.
            get { return Container.Resolve<PackageContent>(); }
        }

        protected ISecurityManagerClient EnhancedSecurity
        {
            // ResolveIntegrityStep in ImportIntegrityStepViewModel reads this property more than
            // once per call, once to build the summary and again in the warning case.
            get { return Container.Resolve<ISecurityManagerClient>(); }
        }

        protected IProtectedFileOperations FileOperations
        {
            get { return Container.Resolve<IProtectedFileOperations>(); }
        }

        protected IAssayData AssayData
        {
            get { return Container.Resolve<IAssayData>(); }
        }

        protected IRootMacroSource MacroSource
        {
            get { return Container.Resolve<IRootMacroSource>(); }
        }

        protected TargetPathManager TargetPathManager
        {
            get { return Container.Resolve<TargetPathManager>(); }
        }

        /// <summary>
        /// Reporting is resolved by its Core name: the short name here is the namespace NormeRex.Desktop.Reporting.
        /// </summary>
        protected Desktop.Analysis.Core.Reporting Reporting
        {
            get { return Container.Resolve<Desktop.Analysis.Core.Reporting>(); }
        }

        protected IFileDialog FileDialog
        {
            get { return Container.Resolve<IFileDialog>(); }
        }

        protected INotificationService PopupNotificationService
        {
            get { return Container.Resolve<INotificationService>(); }
        }

        protected IMessageBoxManager MessageBoxManager
        {
            get { return Container.Resolve<IMessageBoxManager>(); }
        }

        protected ILicenseValidator LicenseValidator
        {
            get { return Container.Resolve<ILicenseValidator>(); }
        }

        protected INormeRexDesktopLocations Locations
        {
            // New services added here follow the same pattern: a protected getter that wraps
            // Container.Resolve.
            get { return Container.Resolve<INormeRexDesktopLocations>(); }
        }
    }
}
