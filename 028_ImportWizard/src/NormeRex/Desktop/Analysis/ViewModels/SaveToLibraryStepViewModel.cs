namespace NormeRex.Desktop.Analysis.ViewModels
{
	using System;
	using System.IO;
	using GalaSoft.MvvmLight.CommandWpf;
	using NormeRex.Constants;
	using NormeRex.Data;
	using NormeRex.Data.Xml;
	using NormeRex.Desktop.Dialogs;
	using NormeRex.PlugIns;

	/// <summary>
	/// The one step of the Save To Library wizard: the name and description of the curve saved. Finish writes the
	/// curve of the chart's transform into the curve library folder as "&lt;Name&gt;.curve.xml", the file that the
	/// Library Curve Details step and the library curve fit read back.
	/// </summary>
	public class SaveToLibraryStepViewModel : WizardStepViewModelBase
	{
		private readonly int transformIndex;
		private string name;
		private string description;

		/// <param name="firstIndex">The (1-based) transform whose curve is saved.</param>
		/// <param name="lastIndex">The container of the chart the save was asked on.</param>
		public SaveToLibraryStepViewModel(IDependencyContainer container, int firstIndex, int lastIndex)
			: base(container)
		{
			transformIndex = firstIndex;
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
		/// The curve file written: the transform's units, the description and the results file the curve was fitted in.
		/// </summary>
		internal Curve CreateCurve()
		{
			return new Curve
			{
				TransformSettings = new CurveTransformSettings { Units = DataHub.GetMTATransform(transformIndex)?.Settings?.Units },
				Description = Description,
				CreatorFilePath = Package.GetResultsFilePath()
			};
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
