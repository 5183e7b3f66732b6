/*
 * Wizard step that lets the user pick an import script for a measurements file and then runs the
 * import with it. LoadImportScripts builds the selection view model and subscribes to its
 * selection event, so it has to be called before the Next state can follow the selection. Moving
 * next with no script selected shows a warning box and stays on the step. Otherwise a progress
 * step runs ProcessImport, which imports the context's file selection with the script's
 * configuration and passes the result through ResolveIntegrityStep before GoToNextStep picks the
 * following step.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.Desktop.Wizard.Steps.ViewModels;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;
namespace ImportWizard
{
	internal class AnalysisImportScriptSelectionStep : ImportIntegrityStepViewModel
	{
		private ImportScriptSelectionViewModel _importOptions;
		public AnalysisImportScriptSelectionStep(IDependencyContainer container) : base(container)
		{
			IsNextButtonAvailable = true;
			IsBackButtonAvailable = true;
		}
		public ImportScriptSelectionViewModel ImportScriptSelectionViewModel
		{
			get =>
				_importOptions;
			private set =>
				_importOptions = value;
		}
		public void LoadImportScripts(IEnumerable<ImportScriptData> importScripts)
		{
			ImportScriptSelectionViewModel = new ImportScriptSelectionViewModel(importScripts);
			// Each call replaces the view model, and the handler goes on the new instance, so
			// selection changes re-evaluate whether Next can be used.
			ImportScriptSelectionViewModel.SelectedScriptChanged += OnScriptSelectionChanged;
		}
		private void OnScriptSelectionChanged(object sender, EventArgs e) =>
			UpdateCanMoveNext();
		protected override void DoMoveNext()
		{
			var selectedScript = ImportScriptSelectionViewModel?.SelectedScript;
			if (selectedScript == null)
			{
				// When a main window is registered, it becomes the message box owner and supplies
				// the title; otherwise both are null.
				var owner = Container.IsRegistered<IMainWindow>() ? Container.Resolve<IMainWindow>() as Window : null;
				var msgResult =
					MessageBoxManager
						.Show(
							"Choose a method to import the measurements file with.",
							owner?.Title,
							MessageBoxButton.OK,
							MessageBoxImage.Warning,
							owner
						);
				return;
			}
			var step =
				StepFactory.CreateProgress(
					ProcessImport
				);
			RaiseNavigatingTo(step);
		}
		private IWizardStep ProcessImport()
		{
			var configuration = ImportScriptSelectionViewModel.SelectedScript.GetImportConfiguration();
			// The data type is always Measurements here, whatever the context's target is.
			var result = ImportManager.Import(Context.FileSelection, configuration, DataType.Measurements, false, false);
			return ResolveIntegrityStep(result, () => GoToNextStep(result));
		}
		private IWizardStep GoToNextStep(IImportResult result)
		{
			if ( result != null &&
				result.Success
			)
			{
				Context.Result = result;
				return StepFactory.Create<AutoImportConfigurationStep>();
			}
			// A failed Direct-method script falls back to manual cell parsing instead of showing
			// an error.
			if (ImportScriptSelectionViewModel.SelectedScript.ImportMethod == ImportMethod.Direct)
			{
				return StepFactory.Create<ParseCellsSettingsStep>();
			}
			return StepFactory.CreateFailure(new ErrorDetails(result.ErrorMessage));
		}
	}
}
