/*
 * Import-wizard step where the user chooses measurement files for import. Moving next validates
 * the selection, stores it in the context together with a freshly built preview, and then chooses
 * the next step. With auto import enabled and switched on, the import runs behind a progress step,
 * and the type of its result picks a retry, a rack-dimension request, script selection, a failure
 * page, the layout step or the fallback import. Auto import switched off leads to the fallback
 * step; auto import not enabled leads to the Excel import step. Activation resets the fallback
 * flag, and moving back discards the preview.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.ProtocolWizard.ViewModels;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;

using System.Runtime.CompilerServices;

namespace ImportWizard
{
    //-----------------------------------------------------------

    internal class FileSelectionStep : ImportResultStep
    {
        private readonly DataFilesSelectorViewModel _selector;
        private readonly PreviewBuilder _previewBuilder;

        //-----------------------------------------------------------

        public FileSelectionStep(IDependencyContainer container)
            : base (container)
        {
            if (IsContainerDisposed) return;

            _previewBuilder = container.Resolve<PreviewBuilder>();

            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            _selector = new DataFilesSelectorViewModel(container, 
                                                      true, 
                                                      NormeRex.Data.DataType.Measurements, 
                                                      false);
        }

        //-----------------------------------------------------------

        public DataFilesSelectorViewModel Selector
        {
            get { return _selector; }
        }

        //-----------------------------------------------------------

        private PreviewBuilder PreviewBuilder
        {
            get
            {
                return _previewBuilder;
            }
        }

        //-----------------------------------------------------------

        public override void Activate()
        {
            base.Activate();

            // The flag is reset on each activation, including when the wizard returns to this step
            // from a later one.
            Context.IsFallbackImport = false;
        }

        //-----------------------------------------------------------

        protected override void DoMoveNext()
        {
            // A failed validation leaves the user on this step with the context untouched.
            if (Selector.ValidateConfiguration(MainWindow.Title) == false)
            {
                return;
            }

            // The old preview is cleared before the new selection is stored, so a preview from an
            // earlier selection cannot survive.
            Context.ClearPreview();
            Context.FileSelection = Selector.GetImportFilesSelection();
            Context.PreviewFile = PreviewBuilder.CreatePreview(Context.FileSelection);

            RaiseNavigatingTo(CreateStepAfterPreviewBuilding());
        }

        //-----------------------------------------------------------

        private IWizardStep CreateStepAfterPreviewBuilding()
        {
            if (Selector.AutoImportMeasurementsEnabled)
            {
                // ImportData is passed as a delegate for the progress step to run; it is not
                // called here.
                return Selector.AutoImportMeasurements
                    ? StepFactory.CreateProgress(ImportData)
                    : CreateFallbackImportStep();
            }

            return CreateExcelImportStep();
        }

        //-----------------------------------------------------------

        protected override void OnMoveBack()
        {
            Context.ClearPreview();
        }

        //-----------------------------------------------------------

        private IWizardStep ImportData()
        {
            var result = ImportRoutine.Import();
            // The base class's CreateNextStep receives the import result together with the handler
            // that maps it to the following step.
            return CreateNextStep(result,
                                  ProceedAfterLayoutDetermination);
        }

        //-----------------------------------------------------------

        private IWizardStep ProceedAfterLayoutDetermination(IImportResult result)
        {
            // Specific result types are matched first and a null result falls to the fallback
            // import. Only a non-null result of none of these types reaches the Success check
            // below.
            switch (result)
            {
                case InterruptedImportResult _:
                    // Returning this step keeps the wizard on file selection after an interrupted
                    // import.
                    return this;

                case DimensionsRequiredImportResult _:
                    return CreateUserInputRequest();

                case AmbiguousImportScriptImportResult ambiguous:
                    // The ambiguous result's script paths are loaded into the selection step as it
                    // is created.
                    return StepFactory.Create<ImportScriptSelectionStep>(vm => vm.LoadImportScripts(ambiguous.ImportScriptFilePaths));

                case MisInvalidConfigurationImportResult _:
                case CustomImportErrorMessageResult _:
                    return StepFactory.CreateFailure(new ErrorDetails(result.ErrorMessage));

                case IncompatibleFileForRestrictedImportResult _:
                case SecurityBlockedImportResult _:
                {
                    // These two result kinds get a failure page with the fix prompt and the online
                    // button hidden; the other error kinds above show the default page.
                    var errorDetails = new ErrorDetails(result.ErrorMessage)
                                       {
                                           HideFixPrompt = true,
                                           HideOnlineButton = true
                                       };
                    return StepFactory.CreateFailure(errorDetails);
                }

                case null:
                    return CreateFallbackImportStep();
            }

            if (result.Success)
            {
                return StepFactory.Create<ImportLayoutStep>();
            }

            // A result that reports no success and matches none of the cases above falls back in
            // the same way as a null result.
            return CreateFallbackImportStep();
        }

        //-----------------------------------------------------------

        private IWizardStep CreateUserInputRequest()
        {
            // The context is marked as having an import pending before the wizard asks for rack
            // dimensions.
            Context.IsImportPending = true;
            return StepFactory.Create<RackDimensionsViewModel>();
        }
    }
}
