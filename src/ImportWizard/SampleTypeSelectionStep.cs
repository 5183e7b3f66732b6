/*
 * A wizard step that lets the user check sample types, saves the list to the wizard settings and,
 * on Next, hands the checked ones to the context builder before moving to the layout management
 * step. The list is filled from settings in the constructor and replaced as a whole by
 * UpdateSampleTypes. Changes to the list or to the selection are written to the audit trail.
 * Context.Builder.SampleTypes also works as a marker: null means no selection has been committed
 * yet, and OnMoveBack puts it back to null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex;
using NormeRex.Common;
using NormeRex.Data.Layout;
using NormeRex.Desktop;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;

namespace ImportWizard
{
	internal class SampleTypeSelectionStep: ImportWizardStepBase, ISampleTypeSelection
	{
		private string _errorMessage;
		private readonly ObservableCollection<CheckableSampleTypeViewModel> _sampleTypes = new ObservableCollection<CheckableSampleTypeViewModel>();

		public SampleTypeSelectionStep(IDependencyContainer container)
			: base(container)
		{
			// With a disposed container the step skips setting the button flags and loading
			// settings, so the list stays empty.
			if (IsContainerDisposed) return;

			IsBackButtonAvailable = true;
			IsNextButtonAvailable = true;

			LoadSettings();
		}

		public IEnumerable<CheckableSampleTypeViewModel> SampleTypes
		{
			get { return _sampleTypes; }
		}

		public ISecurityManagerClient EnhancedSecurity
		{
			get { return base.EnhancedSecurity; }
		}

		public bool CanManageSampleTypes
		{
			get { return EnhancedSecurity.CanPerformOperation(Operations.ManageSampleTypes); }
		}
		public string ErrorMessage
		{
			get { return _errorMessage; }
			set
			{
				_errorMessage = value;
				RaisePropertyChanged(() => ErrorMessage);
			}
		}

		public void UpdateSampleTypes(IEnumerable<CheckableSampleTypeViewModel> sampleTypes)
		{
			var newSampleTypes = sampleTypes.ToList();
			// An audit entry is written only when GetChanges returns a pair of old and new
			// descriptions; a null result counts as no difference.
			var changes = CheckableSampleTypeViewModel.GetChanges(_sampleTypes.ToList(), newSampleTypes);
			if (changes != null)
				EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SelectSampleTypes, "Sample types changed from:" + changes.Item1 + "\nTo:" + changes.Item2);
			// The collection is cleared and refilled rather than replaced, so anything observing
			// this instance sees the new items.
			_sampleTypes.Clear();
			foreach (var sampleType in newSampleTypes)
			{
				_sampleTypes.Add(sampleType);
			}
			RaisePropertyChanged(() => SampleTypes);
			SaveSettings();
		}

		private void SaveSettings()
		{
			var sampleTypes = _sampleTypes.Select(c => c.SampleType.ToPwsSampleType());
			var list = new List<NormeRex.Data.Xml.ProtocolWizardSettingsSampleType>();
			foreach (var sampleType in sampleTypes)
			{
			    var tempSampleType = sampleType;
				// Entries are matched to the stored settings by Id so that their Default value
				// survives the rewrite; types not yet in the settings keep what ToPwsSampleType
				// produced.
				var pwSampleType = Context.Settings.SampleTypes.FirstOrDefault(c => c.Id.Equals(tempSampleType.Id));
				if (pwSampleType != null)
				{
					sampleType.DefaultSpecified = true;
					sampleType.Default = pwSampleType.Default;
				}
				list.Add(sampleType);
			}
			Context.Settings.SampleTypes = list.ToArray();
			Context.SaveSettings();
		}

		protected override void DoMoveNext()
		{
			if (!ValidateNext()) return;

			// This must run before the builder is overwritten below, because SaveChanges reads the
			// previous builder selection to compute the difference.
			SaveChanges();

			var dataBuilder = Context.Builder;
			// The unused sample type is always appended; Union also drops duplicates, so it
			// appears only once even if it is already among the selected ones.
			dataBuilder.SampleTypes = _sampleTypes.Where(c => c.IsSelected).Select(c => c.GetDataModel()).Union(new[] { NormeRex.Data.Xml.UserLayoutExtensions.UnusedSampleType }).ToArray();

			RaiseNavigatingTo(StepFactory.Create<LayoutManagementViewModel>());
		}

	    private void SaveChanges()
	    {
	        // Null means the first pass or a return after going back, so there is nothing to
	        // compare against and only the new selection is logged.
	        if (Context.Builder.SampleTypes == null)
	        {
	            var sampleTypesList = CheckableSampleTypeViewModel.GetSampleSelectText(_sampleTypes.Where(c => c.IsSelected).ToList());
	            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SelectSampleTypes, "Selected sample types changed\nTo: " + sampleTypesList);
	        }
	        else
	        {
	            // The unused type added on the previous Next is filtered out so that it is not
	            // reported as a removed selection.
	            var sampleTypeChanges = CheckableSampleTypeViewModel.GetSelectChanges(Context.Builder.SampleTypes
	                .Where(c => c.Id != NormeRex.Data.Xml.UserLayoutExtensions.UnusedSampleType.Id)
	                .Select(s => CheckableSampleTypeViewModel.Create(Container, s, true, true, true)).ToList(),
	                _sampleTypes.Where(c => c.IsSelected).ToList());
	            if (sampleTypeChanges != null)
	            {
	                EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SelectSampleTypes, "Selected sample types changed\nFrom: " + sampleTypeChanges.Item1 + "\nTo: " + sampleTypeChanges.Item2);
	            }
	        }
	    }

	    private bool ValidateNext()
		{
			if (!_sampleTypes.Any(item => item.IsSelected))
			{
				MessageBoxManager.Show("Please select at least one sample type to continue.", MainWindow.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				return false;
			}
			return true;
		}

		protected override void OnMoveBack()
		{
			// Clearing the builder selection makes the next forward move log the selection as new
			// rather than as a change.
			Context.Builder.SampleTypes = null;
		}

		private void LoadSettings()
		{
			// The permission is read once per load and passed to every item created from the
			// settings.
			bool canSelect = EnhancedSecurity.CanPerformOperation(Operations.SelectSampleTypes);

			_sampleTypes.Clear();
			_sampleTypes.AddRange(Context.Settings.SampleTypes.Select(s => CheckableSampleTypeViewModel.Create(Container, s, canSelect)).ToList());
		}

	}
}
