/*
 * Provides a shared base for import wizard steps. The constructor resolves each step's services
 * once from the dependency container and exposes them through read-only protected properties,
 * while helper methods choose the next wizard step. The shared ProtocolWizardStep context carries
 * state between steps: CreateFallbackImportStep marks it as a fallback import, and IsImportAllowed
 * later reads that mark to decide whether the import may proceed.
 */
using NormeRex.Data;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Notifications;

namespace ImportWizard
{
    internal abstract class ImportWizardStepBase : WizardStepViewModelBase
    {
        private readonly ProtocolWizardStep myContext;
        private readonly ImportService myImportRoutine;
        private readonly ISecurityManagerClient myEnhancedSecurity;
        private readonly IProtectedFileOperations myFileOperations;
        private readonly ISandboxBuilder mySandboxBuilder;
        private readonly IExplorerSettings myExplorerSettings;
        private readonly INotificationService myPopupNotificationService;
        private readonly IMessageBoxManager myMessageBoxManager;
        private readonly ILicenseValidator myLicenseValidator;
        private readonly IAssayData myAssayData;
        private readonly IContextHelp myContextHelp;
        private readonly bool myIsContainerDisposed;

        protected ImportWizardStepBase(IDependencyContainer container) : base(container)
        {
            // When ProtocolWizardStep is not registered, the flag is set and the early return
            // leaves every service field null, so Context and the other service properties return
            // null in that case.
            myIsContainerDisposed = !container.IsRegistered<ProtocolWizardStep>();

            if (IsContainerDisposed) return;

            myContext = container.Resolve<ProtocolWizardStep>();
            myImportRoutine = container.Resolve<ImportService>();
            myEnhancedSecurity = container.Resolve<ISecurityManagerClient>();
            myFileOperations = container.Resolve<IProtectedFileOperations>();
            mySandboxBuilder = Container.Resolve<ISandboxBuilder>();
            myExplorerSettings = container.Resolve<IExplorerSettings>();
            myPopupNotificationService = container.Resolve<INotificationService>();
            myMessageBoxManager = container.Resolve<IMessageBoxManager>();
            myLicenseValidator = container.Resolve<ILicenseValidator>();
            myAssayData = Container.Resolve<IAssayData>();
            myContextHelp = Container.Resolve<IContextHelp>();
        }

        protected ProtocolWizardStep Context => myContext;
        protected ImportService ImportRoutine => myImportRoutine;
        protected ISecurityManagerClient EnhancedSecurity => myEnhancedSecurity;
        protected IProtectedFileOperations FileOperations => myFileOperations;
        protected ISandboxBuilder SandboxBuilder => mySandboxBuilder;
        protected IExplorerSettings ExplorerSettings => myExplorerSettings;
        protected INotificationService PopupNotificationService => myPopupNotificationService;
        protected IMessageBoxManager MessageBoxManager => myMessageBoxManager;
        protected ILicenseValidator LicenseValidator => myLicenseValidator;
        protected IAssayData AssayData => myAssayData;
        protected IContextHelp ContextHelp => myContextHelp;
        protected bool IsContainerDisposed => myIsContainerDisposed;
        /// <summary>
        /// Unlike the other properties, MainWindow is resolved from the container on every access
        /// instead of being stored in a field, and the IsContainerDisposed check does not guard it.
        /// </summary>
        protected IMainWindow MainWindow => Container.Resolve<IMainWindow>();

        protected IWizardStep CreateFallbackImportStep()
        {
            // Both flags are set on the shared Context before the data type selection step is
            // returned, and IsImportAllowed depends on IsFallbackImport to apply its measurement
            // check.
            Context.IsImportPending = true;
            Context.IsFallbackImport = true;

            return StepFactory.Create<DataTypeSelectionStep>();
        }

        protected IWizardStep CreateImportStep()
        {
            // Excel sources lead to cell selection, and any other source leads to cell parsing.
            if (Context.IsExcelFileImport)
            {
                return StepFactory.Create<CellsSelectionStepViewModel>();
            }
            else
            {
                return StepFactory.Create<ParseCellsStepViewModel>();
            }
        }

        /// <summary>
        /// Returns the cell selection step without checking IsExcelFileImport.
        /// </summary>
        protected IWizardStep CreateExcelImportStep() =>
            StepFactory.Create<CellsSelectionStepViewModel>();

        protected bool IsImportAllowed()
        {
            // When IsFallbackImport is false, this returns true without building any measurements.
            // A fallback import is allowed only when the measurements built from Context report
            // HasEndpointOnly as true.
            if (!Context.IsFallbackImport) return true;
            return HasEndpointOnly();
        }

        private bool HasEndpointOnly()
        {
            // The measurement set is rebuilt from Context on each call, so the result follows the
            // context's current state.
            var measurements = Context.BuildSupportedMeasurements();

            return measurements.HasEndpointOnly();
        }
    }
}
