namespace NormeRex.Desktop.Analysis.ViewModels
{
	using System;
	using System.IO;
	using System.Linq;
	using GalaSoft.MvvmLight.CommandWpf;
	using NormeRex.Constants;
	using NormeRex.Data;
	using NormeRex.Data.Persistence;
	using NormeRex.Data.Xml;
	using NormeRex.Desktop.Dialogs;
	using NormeRex.PlugIns;
	using NormeRex.PlugIns.Fitting;

	/// <summary>
	/// The one step of the Save To Library wizard: the name and description of the curve saved. Finish writes the
	/// curve of the chart's transform into the curve library folder as "&lt;Name&gt;.curve.xml", the file that the
	/// Library Curve Details step and the library curve fit read back.
	/// </summary>
	public class SaveToLibraryStepViewModel : WizardStepViewModelBase
	{
		private readonly int transformIndex;
		private readonly int containerIndex;
		private string name;
		private string description;

		/// <param name="firstIndex">The (1-based) transform whose curve is saved.</param>
		/// <param name="lastIndex">The container of the chart the save was asked on.</param>
		public SaveToLibraryStepViewModel(IDependencyContainer container, int firstIndex, int lastIndex)
			: base(container)
		{
			transformIndex = firstIndex;
			containerIndex = lastIndex;
			IsFinishButtonAvailable = true;
			FinishCommand = new RelayCommand(Finish, () => !string.IsNullOrWhiteSpace(Name));
		}

		public string Name
		{
			get { return name; }
			set
			{
				if (name == value)
					return;
				name = value;
				RaisePropertyChanged(() => Name);
				FinishCommand.RaiseCanExecuteChanged();
			}
		}

		public string Description
		{
			get { return description; }
			set
			{
				if (description == value)
					return;
				description = value;
				RaisePropertyChanged(() => Description);
			}
		}

		/// <summary>
		/// The curve file written: the curve of the transform's settings and the calibrators' points of the latest results'
		/// chart of the transform and container (its analysis control file), with the transform's fit method and weighting
		/// (by the curve fit factory's names), the description and the results file the curve was fitted in.
		/// </summary>
		internal Curve CreateCurve()
		{
			var fit = DataHub.GetMTATransform(transformIndex)?.Settings?.Item as IFitSettings;
			var chartFile = Package.Results?.Latest?.ReportSideFilePaths.FirstOrDefault(path =>
			{
				if (!path.EndsWith(".analysiscontrol.xml", StringComparison.OrdinalIgnoreCase))
					return false;
				NormeRex.Data.Helpers.ChartHelpers.GetParametersFromChartFileName(Path.GetFileName(path), out int transform, out int container);
				return transform == transformIndex && (container == containerIndex || container == -1);
			});
			var chart = chartFile == null ? null : ModelSerializer.DeserializeFile<AnalysisControl>(chartFile)?.Chart;
			var curve = chart.CreateCurve(DataHub.GetMTAConfig(), DataHub.Layout.CurrentLayout, transformIndex,
				fit == null ? null : FitHelper.GetFitBaseQualifiedName(fit.FitMethod), fit == null ? null : FitHelper.GetWeightMethodString(fit.WeightMethod), null, null);
			curve.Description = Description;
			curve.CreatorFilePath = Package.GetResultsFilePath();
			return curve;
		}

		private void Finish()
		{
			var folder = AssayData.CurvesFolderPath;
			var curveFilePath = Path.Combine(folder, Name + FileConstants.CurveFileExtension);
			try
			{
				Directory.CreateDirectory(folder);
				if (ModelSerializer.SerializeToFile(CreateCurve(), curveFilePath))
				{
					RaiseClosing(true);
					return;
				}
			}
			catch (Exception ex)
			{
				Log.Error("Failed to save the curve to " + curveFilePath + ".", ex);
			}

			RaiseNavigatingTo(StepFactory.CreateFailure(new ErrorDetails("Failed to save the curve to the library. Please proceed to the application log for further information.")
			{
				HideOnlineButton = true
			}));
		}
	}
}
