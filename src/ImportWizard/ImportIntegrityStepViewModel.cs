/*
 * Picks the wizard step that follows an import from the import's integrity validation summary, and
 * gives subclasses a fixed set of import services. The constructor resolves those services once
 * and keeps them in read-only fields behind protected getters. A subclass passes an import result
 * and a factory for its normal next step to ResolveIntegrityStep. That method returns a warning
 * step or a failure step, or calls the factory itself.
 */
using System;
using NormeRex.Desktop.Dialogs;
using NormeRex.Macro.Desktop;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.Desktop.Security;

namespace ImportWizard
{
    /// <summary>
    /// Base class of "Import Data" ViewModels that provides common dependencies 
    /// </summary>
    internal class ImportIntegrityStepViewModel : NormeRex.Desktop.Analysis.ViewModels.WizardStepViewModelBase
    {
        /// <summary>
        /// These are resolved once in the constructor, so each instance keeps the same service
        /// objects for its whole lifetime, unlike the base class properties, which resolve on every
        /// read.
        /// </summary>
        private readonly ImportWizardContext context;
        private readonly ImportSummaryNotifier importNotifications;
        private readonly ImportResultSaver resultSaver;
        private readonly IImportManager importManager;
        private readonly ISignatureImporter signatureImporter;
        private readonly IntegrityValidationErrorMessages ivErrorMessages;

        protected ImportIntegrityStepViewModel (IDependencyContainer container) : base(container)
        {
            context = container.Resolve<ImportWizardContext>();
            importNotifications = container.Resolve<ImportSummaryNotifier>();
            resultSaver = container.Resolve<ImportResultSaver>();
            importManager = container.Resolve<IImportManager>();
            ivErrorMessages = container.Resolve<IntegrityValidationErrorMessages>();
            signatureImporter = container.Resolve<ISignatureImporter>();
        }

        protected ImportWizardContext Context
        {
            get { return context; }
        }

        protected ImportSummaryNotifier ImportNotifications
        {
            get { return importNotifications; }
        }

        protected ImportResultSaver ResultSaver
        {
            get { return resultSaver; }
        }

        protected IImportManager ImportManager
        {
            get { return importManager; }
        }

        protected ISignatureImporter SignatureImporter
        {
            get { return signatureImporter; }
        }

        private IntegrityValidationErrorMessages IVErrorMessages
        {
            get { return ivErrorMessages; }
        }

        /// <summary>
        /// Examine import result summary, determine what wizard step comes next, create the step.
        /// </summary>
        protected IWizardStep ResolveIntegrityStep(IImportResult importResult, Func<IWizardStep> createNextWizardStep)
        {
            // A missing validation result gives a null summary and a null type, which matches no
            // case below, so the normal next step is created.
            IIntegrityValidationSummary ivSummary = (importResult.IntegrityValidationResult == null ? null :
                importResult.IntegrityValidationResult.GetIVSummary(isDataIntegritySecurityEnabled));
            IntegrityValidationSummaryType? ivType = (ivSummary == null ? null : ivSummary.Type);

            switch (ivType)
            {
                case IntegrityValidationSummaryType.Warning:
                    // With enhanced security on, warnings are not shown: control leaves the switch
                    // and the normal next step is created directly.
                    if (EnhancedSecurity.IsEnabled) break;
                    // The message text is converted from rich text and then mapped through
                    // IVErrorMessages; the factory is handed on without being called here.
                    return StepFactory.CreateWarning(IVErrorMessages.GetMessage(RichTextMessageToTextConverter.ToText(ivSummary.ErrorMessage)), createNextWizardStep);

                case IntegrityValidationSummaryType.Error:
                    // An error ends the path here, because the factory is never called and no next
                    // step is built.
                    return StepFactory.CreateFailure(CreateIntegrityFailureDetails(ivSummary));
            }

            return createNextWizardStep();
        }

        private static ErrorDetails CreateIntegrityFailureDetails(IIntegrityValidationSummary ivSummary)
        {
            // The failure details keep the summary's message and set HideOnlineButton and
            // HideFixPrompt to true.
            return new ErrorDetails(ivSummary.ErrorMessage) { HideOnlineButton = true, HideFixPrompt = true };
        }

        // "Integrity" errors are only relevant if security is enabled. It "controls" whether data integrity
        // is checked at all.

        bool isDataIntegritySecurityEnabled
        {
            // This returns false without asking for permissions when security is off; otherwise
            // the result is whether the ValidateInternalImportIntegrity operation is permitted.
            get { return EnhancedSecurity.IsEnabled ? EnhancedSecurity.CanPerformOperation(Operations.ValidateInternalImportIntegrity, false, false) : false; }
        }
    }
}
