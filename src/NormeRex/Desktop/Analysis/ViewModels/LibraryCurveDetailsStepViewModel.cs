/*
 * Wizard step that shows a library curve's name, description and the results file it was created
 * from. Init reads these values from the curve's XML file.
 */
namespace NormeRex.Desktop.Analysis.ViewModels
{
	using System;
	using System.IO;
	using GalaSoft.MvvmLight.CommandWpf;
	using NormeRex.Data;
	using NormeRex.Data.Xml;
	using NormeRex.Desktop.Dialogs;
	using NormeRex.PlugIns;

	public class LibraryCurveDetailsStepViewModel : WizardStepViewModelBase
	{
		private string name;
		private string originalResultsFullPath;
		private string description = "File Description";
		private string originalResults = "FileName.assay-results";

		public LibraryCurveDetailsStepViewModel(IDependencyContainer container)
			: base(container)
		{
			base.IsFinishButtonAvailable = true;
			base.FinishCommand = new RelayCommand(Finish, canExecute: () => false);
		}

		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				// Returns early when the value is unchanged, so PropertyChanged fires only on a
				// real change.
				if (!(name != value))
				{
					return;
				}

				name = value;
				RaisePropertyChanged(() => Name);
			}
		}

		public string Description
		{
			get
			{
				return description;
			}

			set
			{
				if (!(description != value))
				{
					return;
				}

				description = value;
				RaisePropertyChanged(() => Description);
			}
		}

		public string OriginalResults
		{
			get
			{
				return originalResults;
			}

			set
			{
				originalResults = value;
			}
		}

		public string OriginalResultsFullPath
		{
			get
			{
				return originalResultsFullPath;
			}

			private set
			{
				originalResultsFullPath = value;
			}
		}

		public void Init(string curveFilePath)
		{
			Curve curve = ModelSerializer.DeserializeFile<Curve>(curveFilePath);
			// Example: "Std A.curve.xml" gives "Std A". Replace removes every occurrence of
			// ".curve.xml", not only a trailing one.
			Name = Path.GetFileName(curveFilePath).Replace(".curve.xml", string.Empty);
			Description = curve.Description;
			// Only the file name is kept for display, while the full path goes to
			// OriginalResultsFullPath.
			OriginalResults = Path.GetFileName(curve.CreatorFilePath);
			OriginalResultsFullPath = curve.CreatorFilePath;
		}

		private void Finish()
		{
			base.RaiseClosing(true);
		}
	}
}
