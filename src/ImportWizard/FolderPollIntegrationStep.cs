using System;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// Represents a step in the protocol generation wizard for configuring the Folder Poll Integration.
    /// </summary>
    internal class FolderPollIntegrationStep : ImportWizardStepBase
    {
        private readonly FolderPollIntegrationViewModel _folderPollIntegration;

        /// <summary>
        /// Inits an <see cref="FolderPollIntegrationStep"/>.
        /// </summary>
        public FolderPollIntegrationStep(IDependencyContainer container)
            : base(container)
        {
            // A step built on a disposed container stays uninitialized, so the folder poll view
            // model and the context are left untouched.
            if (IsContainerDisposed)
                return;

            // This step requires a single-file selection. Reaching it with multiple files means
            // the step sequence is wrong, so it fails fast instead of polling an arbitrary file.
            if (!Context.FileSelection.IsSingle)
                throw new InvalidOperationException(
                    "Unexpected step sequence, Folder Poll integration is not available for multiple raw files import.");

            string importFilePath = Context.FileSelection.GetFirstOrSingle().Path;

            _folderPollIntegration = Container.Resolve<FolderPollIntegrationViewModel>();
            FolderPollIntegration.InitPollingTemplate(importFilePath);

            // No configuration until the step is left forward. ProtocolSummaryStep reads a
            // configuration in the context as folder polling set up.
            Context.ExternalConfigurationSource = null;

            IsBackButtonAvailable = true;
            IsFinishButtonAvailable = false;
            IsCancelButtonAvailable = false;
            IsNextButtonAvailable = true;
        }

        /// <summary>
        /// Gets an instance of <see cref="FolderPollIntegrationViewModel"/>
        /// </summary>
        public FolderPollIntegrationViewModel FolderPollIntegration => _folderPollIntegration;

        /// <summary>
        /// Does move to the next step.
        /// </summary>
        protected override void DoMoveNext()
        {
            // The real settings, which the summary shows.
            Context.ExternalConfigurationSource = FolderPollIntegration.GetSettings();

            RaiseNavigatingTo(Container.Resolve<ProtocolNameStep>());
        }
    }
}
