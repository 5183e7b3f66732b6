using GalaSoft.MvvmLight.Threading;
using Unity;
using NormeRex.Data;
using NormeRex.Desktop.ProtocolWizard.ViewModels;
using NormeRex.Desktop.Shared;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.Desktop.Security;
using System.Linq;
using System.Security;

namespace NormeRex.Desktop.ProtocolWizard
{
	public static class ProtocolWizard
	{
		public static ProtocolWizardResult ShowNewProtocolWizard(string protocolName = null, string[] importRawFiles = null)
		{
			// first secure that new protocol can be created if security is enabled
			if (!EnhancedSecurity.CanPerformOperation(Operations.NewProtocol, true, true))
			{
				return ProtocolWizardResult.CreateFailed();
			}

			// The dispatcher helper needs initializing on the UI thread before view models use it.
			DispatcherHelper.Initialize();
			var wizardContext = new ProtocolWizardContext();
			// The legacy view models resolve their services through this container, so it must be
			// set up before any step view model is created.
			MacrosManager.InitDependencyContainer(SetupDependencyContainerForLegacyViewModels(wizardContext));
			var dataOriginStepViewModel = new DataOriginStepViewModel(wizardContext);
			var viewModel = new ProtocolWizardViewModel(dataOriginStepViewModel);

			// if user's invoked new protocol by importmethod, skip two window forms
			if (importRawFiles != null)
			if (importRawFiles.Any())
			{
				wizardContext.RequestedProtocolName = protocolName;
				dataOriginStepViewModel.MeasurementsImport = true;
				// Moving past the origin step here lands the wizard on the data files step before
				// the window opens; the cast below yields null if a different step follows.
				dataOriginStepViewModel.NextCommand.Execute(null);

				// Select data files
				var dataFilesViewModel = viewModel.CurrentStep as DataFilesStepViewModel;
				if (dataFilesViewModel != null)
				{
					// The origin step was chosen by the import, so going back to it is blocked.
					dataFilesViewModel.DisableBackwardNavigation();
					dataFilesViewModel.Selector.AutoImportMeasurements = dataFilesViewModel.Selector.AutoImportMeasurementsEnabled = true;

					// Several files replace the list contents; a single file goes through Filename
					// instead, which GenerateCustomLaunchArguments later reads as a single-file
					// selection.
					if (importRawFiles.Length > 1)
					{
						dataFilesViewModel.Selector.IsMultipleFilesSelected = true;
						dataFilesViewModel.Selector.Files.Clear();
						foreach (var rawFile in importRawFiles)
						{
							dataFilesViewModel.Selector.AddFileToList(rawFile);
						}
					}
					else
					{
						dataFilesViewModel.Selector.IsMultipleFilesSelected = false;
						dataFilesViewModel.Selector.Filename = importRawFiles[0];
					}
					dataFilesViewModel.NextCommand.Execute(null);
				}
			}

			var wizard = new ProtocolWizardWindow(viewModel);
			var result = wizard.ShowDialog();
			// ShowDialog returns null or false when the dialog is closed without completing, and
			// both count as failure.
			if (result.HasValue && result.Value == true)
			{
				var customLaunchArgs = GenerateCustomLaunchArguments(wizardContext);
				return ProtocolWizardResult.CreateSuccess(wizardContext.ProtocolFilePath, wizardContext.ShouldLaunchProtocol, customLaunchArgs);
			}

			return ProtocolWizardResult.CreateFailed();
		}

		private static IUnityContainer SetupDependencyContainerForLegacyViewModels(ProtocolWizardContext context)
		{
			var container = new UnityContainer();
			// One context object serves as macro service, measurements provider and report group
			// provider, so every step sees the same wizard state.
			container.RegisterInstance(typeof(IMacroService), context);
			container.RegisterInstance(typeof(IMeasurementsProvider), context);
			container.RegisterInstance(typeof(IReportGroupProvider), context);
			return container;
		}

		private static string GenerateCustomLaunchArguments(ProtocolWizardContext context)
		{
			// Only a single-file import gets arguments; a multi-file selection or a wizard run
			// without an import method yields an empty string, the same value a failed result
			// carries.
			if (context.ImportMethodUsed.HasValue && !context.RawFilesSelection.IsMultipleFileSelection)
				return string.Format("\"{0}{1}\" {2}", "/import-raw:", context.RawFilesSelection.SingleFilePath, "/calc");

			return "";
		}
	}

	/// <summary>
	/// Object that holds all data resulting from new protocol wizard
	/// Use this instead of exceptions to handle result from new protocol wizard.
	/// </summary>
	public class ProtocolWizardResult
	{
		readonly bool success;
		readonly string protocolPath;
		readonly bool shouldLaunchProtocol;
		readonly string launchArgs;

		ProtocolWizardResult(bool success, string protocolPath, bool shouldLaunchProtocol, string launchArgs)
		{
			this.success = success;
			this.protocolPath = protocolPath;
			this.shouldLaunchProtocol = shouldLaunchProtocol;
			this.launchArgs = launchArgs;
		}

		/// <summary>
		/// If new protocol request was successful this returns true and all other parameters can be trusted
		/// </summary>
		public bool IsSuccess
		{
			get { return success; }
		}
		
		/// <summary>
		/// The full path to the new protocol created by the wizard
		/// </summary>
		public string ProtocolPath
		{
			get { return protocolPath; }
		}

		/// <summary>
		/// Indicates if user wished to launch protocol at the completion of wizard
		/// </summary>
		public bool ShouldLaunchProtocol
		{
			get { return shouldLaunchProtocol; }
		}

		/// <summary>
		/// Suggests the command line arguments to be used when launching the protocol
		/// </summary>
		public string LaunchArgs
		{
			get { return launchArgs; }
		}

		/// <summary>
		/// A failed result carries no path and empty launch arguments rather than null.
		/// </summary>
		public static ProtocolWizardResult CreateFailed()
		{
			return new ProtocolWizardResult(false, null, false, "");
		}

		public static ProtocolWizardResult CreateSuccess(string protocolPath, bool shouldLaunchProtocol, string launchArgs)
		{
			return new ProtocolWizardResult(true, protocolPath, shouldLaunchProtocol, launchArgs);
		}
	}
}
