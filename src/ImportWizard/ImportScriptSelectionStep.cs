/*
 * Lets the user pick an import script and runs the import it describes. LoadImportScripts builds
 * the selection view model and has to run before the step moves forward, as DoMoveNext reads that
 * view model. Moving forward either hands over to a fallback import step or runs the script's
 * import inside a progress step. The import result then decides between the layout step, a failure
 * step and the fallback import. Import state in the context is reset whenever the step is left in
 * either direction.
 */
using System;
using NormeRex.Data.Import;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps.ViewModels;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// Represents the import script selection step in the protocol generation wizard.
    /// </summary>
    internal class ImportScriptSelectionStep : ImportResultStep
    {
        /// <summary>
        /// Set only by LoadImportScripts and null until that call.
        /// </summary>
        private ImportScriptSelectionViewModel _importScriptSelectionViewModel;

        /// <summary>
        /// Represents a constructor for the <see cref="ImportScriptSelectionStep"/>.
        /// </summary>
        public ImportScriptSelectionStep(IDependencyContainer container)
            : base(container)
        {
            if (IsContainerDisposed)
                return;

            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;
        }

        /// <summary>
        /// Gets or sets an instance of <see cref="ImportScriptSelectionViewModel"/>
        /// </summary>
        public ImportScriptSelectionViewModel ImportScriptSelectionViewModel
        {
            get => _importScriptSelectionViewModel;
            private set => _importScriptSelectionViewModel = value;
        }

        /// <summary>
        /// Null both before any scripts are loaded and while nothing is selected.
        /// </summary>
        private ScriptFileViewModel SelectedScript => ImportScriptSelectionViewModel?.SelectedScript;

        /// <summary>
        /// Initializes an instance of <see cref="ImportScriptSelectionViewModel"/> based on collection of import scrips represented by <see cref="ImportScriptData"/>.
        /// </summary>
        public void LoadImportScripts(System.Collections.Generic.IEnumerable<ImportScriptData> scripts)
        {
            ImportScriptSelectionViewModel = new ImportScriptSelectionViewModel(scripts);
            // Next availability is recomputed on every selection change; each call replaces the
            // view model and subscribes to the new one.
            ImportScriptSelectionViewModel.SelectedScriptChanged += ImportScriptSelectionViewModel_SelectedScriptChanged;
        }

        private void ImportScriptSelectionViewModel_SelectedScriptChanged(object sender, EventArgs e)
        {
            UpdateCanMoveNext();
        }

        /// <summary>
        /// Overrides behaviour of moving back.
        /// </summary>
        protected override void OnMoveBack()
        {
            Context.ResetImportState();
        }

        /// <summary>
        /// Moves to the next step.
        /// </summary>
        protected override void DoMoveNext()
        {
            // Runs even when no script is selected and the step stays put.
            Context.ResetImportState();

            if (ImportScriptSelectionViewModel.SelectedScript == null)
                return;

            RaiseNavigatingTo(CreateImportProcessingStep());
        }

        private IWizardStep CreateImportProcessingStep()
        {
            // Fallback scripts skip the progress step and the package import entirely.
            if (SelectedScript.IsFallback)
                return CreateFallbackImportStep();

            // ExecuteImport runs under the progress step and returns the step shown afterwards.
            return StepFactory.CreateProgress(ExecuteImport);
        }

        private IWizardStep ExecuteImport()
        {
            ResetForPackageImport();

            var result = ImportRoutine.Import(SelectedScript.GetImportConfiguration());

            return CreateNextStep(result, HandlePackageExecutionResult);
        }

        private void ResetForPackageImport()
        {
            Context.ResetImportState();

            // Marks the run as a package import that is no longer pending before Import starts.
            Context.IsFallbackImport = false;
            Context.IsImportPending = false;
        }

        private IWizardStep HandlePackageExecutionResult(NormeRex.PlugIns.ImportMethod.IImportResult result)
        {
            // A null result counts as failure here.
            if(result?.Success == true)
                return StepFactory.Create<ImportLayoutStep>();

            // Only Direct scripts retry through the fallback import; others show the result's
            // error message, which is null when there is no result.
            if (SelectedScript.ImportMethod != NormeRex.Data.Xml.ImportMethod.Direct)
                return StepFactory.CreateFailure(new ErrorDetails(result?.ErrorMessage));

            return CreateFallbackImportStep();
        }
    }
}
