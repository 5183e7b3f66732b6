/*
 * Import step for an external plugin that shows the imported containers and metadata. When a known
 * import method read a single file, it also shows that file's path and an auto-import
 * configuration panel. The constructor resolves the IConfigurableProcess plugin and fixes these
 * values once. Next resets containers and clears the external configuration source. It then either
 * runs a progress step that validates folder-poll integration through the plugin, or goes to
 * ProtocolNameStep. Layout is copied from the builder when builder data loads and is cleared
 * whenever containers are reset.
 */
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.External;
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.IO;

using IWizardStep = global::NormeRex.Desktop.Dialogs.IWizardStep;
using Response = global::NormeRex.PlugIns.External.Response;
using ErrorDetails = global::NormeRex.Desktop.Dialogs.ErrorDetails;

namespace ImportWizard
{
    internal class ExternalImportStep : ImportStepBase
    {
        #region Private Fields

        private readonly IConfigurableProcess importPlugin;
        private readonly AutoImportConfigurationViewModel autoImportConfiguration;
        private readonly IEnumerable<NormeRex.PlugIns.ImportMethod.MetaData> meta;
        private readonly Boolean isSourceTabAllowed;
        private readonly String measurementsSource;

        #endregion

        #region Public Properties

        private IConfigurableProcess ImportPlugin
        {
            get
            {
                return importPlugin;
            }
        }

        public Boolean UsePlexContainers
        {
            get
            {
                return Context.Builder.UsePlexContainers;
            }
        }

        public Boolean HasImportSource
        {
            get
            {
                return Context.ImportMethodUsed != null;
            }
        }

        public Boolean IsAutoImportConfigurationAvailable
        {
            get
            {
                // True only for a known import method with exactly one selected file; the same
                // condition sets isSourceTabAllowed in the constructor.
                return HasImportSource && Context.FileSelection.IsSingle;
            }
        }

        public AutoImportConfigurationViewModel AutoImportConfiguration
        {
            get
            {
                return autoImportConfiguration;
            }
        }

        public Boolean IsFieldDataReadOnly
        {
            get
            {
                // Inverts the permission check: the grid is read-only unless the current user may
                // perform EditFieldData.
                return !EnhancedSecurity.CanPerformOperation(NormeRex.Desktop.Security.Operations.EditFieldData);
            }
        }

        public Boolean HasMultiplePlates
        {
            get
            {
                return Containers.Count > 1;
            }
        }

        public IEnumerable<NormeRex.PlugIns.ImportMethod.MetaData> Meta
        {
            get
            {
                return meta;
            }
        }

        public Boolean IsSourceTabAllowed
        {
            get
            {
                return isSourceTabAllowed;
            }
        }

        public String MeasurementsSource
        {
            get
            {
                return measurementsSource;
            }
        }

        #endregion

        #region Construction

        public ExternalImportStep(IDependencyContainer container) : base(container)
        {
            // Returning early leaves the plugin, meta, source path and auto-import view model
            // unset.
            if (IsContainerDisposed)
            {
                return;
            }

            importPlugin = Container.Resolve<IConfigurableProcess>();

            // Settings
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            // Meta data
            meta = Context.MetaData;

            // Determines, whether tab with measurement file source selection should be available above the grid.
            isSourceTabAllowed = HasImportSource && Context.FileSelection.IsSingle;

            // Measurements source path
            measurementsSource = IsSourceTabAllowed ? Context.FileSelection.GetFirstOrSingle().Path : "";

            // The view model exists only when auto-import is available; otherwise it stays null
            // and DoMoveNext's null-conditional check treats that as not configuring.
            if (IsAutoImportConfigurationAvailable)
                autoImportConfiguration = new AutoImportConfigurationViewModel(
                    isMeasurementsImport: true, 
                    shouldKeepExistingConfiguration: false);
        }

        #endregion

        #region Navigation
        
        protected override void DoMoveNext()
        {
            ResetContainers();
            Context.ExternalConfigurationSource = null;

            // The == true comparison turns a null view model into false, so the step falls through
            // to ProtocolNameStep.
            if (AutoImportConfiguration?.ShouldConfigureAutoImport == true)
            {
                // Validation runs as the progress step's processor, and the step it returns
                // becomes the next wizard page.
                RaiseNavigatingTo(StepFactory.CreateProgress(
                    processor: ValidateFolderPollIntegration
                ));
                return;
            }

            RaiseNavigatingTo(Container.Resolve<ProtocolNameStep>());
        }

        private IWizardStep ValidateFolderPollIntegration()
        {
            Log.Debug(nameof(ValidateFolderPollIntegration), null);

            // There are three outcomes: an exception gives a failure step with its message, a
            // valid response gives FolderPollIntegrationStep, and an invalid one gives an error
            // step initialised with that response.
            Response result = GetFolderPollIntegrationValidationResult(out ErrorDetails errorDetails);
            // errorDetails is checked before result because result is null whenever errorDetails
            // was set.
            if (errorDetails != null)
                return StepFactory.CreateFailure(errorDetails);

            if (result.IsValid)
                return StepFactory.Create<FolderPollIntegrationStep>();

            return StepFactory.Create<ExternalIntegrationErrorStepViewModel>(step => step.Init(result));
        }

        private Response GetFolderPollIntegrationValidationResult(
            out ErrorDetails errorDetails)
        {
            // Null on entry means success unless the catch below replaces it.
            errorDetails = null;

            try
            {
                return ImportPlugin.ValidateCompatibility();
            }
            catch (Exception e)
            {
                // The exception is logged and turned into ErrorDetails carrying only its message;
                // it is not rethrown.
                Log.Error($"FolderPoll integration validation failed unexpectedly.", e);

                errorDetails = new ErrorDetails(
                    message: e.Message
                );
                return null;
            }
        }

        protected override void OnMoveBack()
        {
            ResetContainers();
        }

        #endregion

        #region Protected Methods

        protected override void ResetContainers()
        {
            // Layout is cleared alongside the base container reset; LoadBuilderData restores it
            // from Context.Builder.Layout.
            Layout = null;
            base.ResetContainers();
        }

        protected override void LoadBuilderData()
        {
            // The base data loads first, then Layout is taken from the builder so it matches the
            // reloaded data.
            base.LoadBuilderData();

            // Getting layout source from stored context layout.
            Layout = Context.Builder.Layout;
        }

        #endregion
    }
}
