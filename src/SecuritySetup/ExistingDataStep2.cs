/*
 * Asks whether existing data is kept or deleted, stores the answer in DeleteExistingDataOnDisable
 * on Next, and then moves to ApplyConfigurationStepViewModel.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;

namespace SecuritySetup
{
	internal class ExistingDataStep2
		: ConfigurationStepViewModelBase
	{
		private bool keepExistingData = true;

		public ExistingDataStep2(IDependencyContainer container)
			: base(container)
		{
			IsNextButtonAvailable = IsBackButtonAvailable = true;
		}

		public bool KeepExistingData
		{
			get { return keepExistingData; }
			set
			{
				if (keepExistingData == value)
					return;
				keepExistingData = value;
				OnDatabaseConfigurationPropertyChanged();
			}
		}

		public bool DeleteExistingData
		{
			// Derived from keepExistingData, so the two options are always opposite.
			get { return !keepExistingData; }
			set
			{
				// Setting false leaves keepExistingData unchanged, but both properties are still
				// re-notified.
				if (value)
					keepExistingData = false;
				OnDatabaseConfigurationPropertyChanged();
			}
		}

		private void OnDatabaseConfigurationPropertyChanged()
		{
			RaisePropertyChanged(nameof(KeepExistingData));
			RaisePropertyChanged(nameof(DeleteExistingData));
		}

		protected override void DoMoveNext()
		{
			Configuration.DeleteExistingDataOnDisable = DeleteExistingData;
			RaiseNavigatingTo(new ApplyConfigurationStepViewModel(Container));
		}
	}
}
