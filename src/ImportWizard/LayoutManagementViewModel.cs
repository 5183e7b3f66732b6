/*
 * Runs the wizard step where the user picks a sample layout. On construction it builds an assay
 * layout configuration from the builder's sample types and dimensions. It then loads saved user
 * layouts, keeps those that match the rack or plate mode and pass validation, and maps each one to
 * its file. A selector control is created lazily over the same collection, and its selection
 * events and the SelectedLayout setter keep the control, the builder and the next-button state in
 * step. Creating or editing a layout writes the file, rebuilds the layout object, swaps it into
 * the collection and file map, and selects it; moving next stores the selection and picks the
 * following step from the data origin.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Notifications;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.UserLayout.Selector;

namespace ImportWizard
{
	internal class LayoutManagementViewModel : ImportWizardStepBase, ILayoutManagementViewModel
	{
		/// <summary>
		/// Preferred as the default special sample type when a sample type with this id exists;
		/// otherwise the first sample type's id is used.
		/// </summary>
		private const int DefaultSampleTypeId = 5;
		/// <summary>
		/// Once this is assigned, any change to SelectedLayout reads Selector and so forces the
		/// control to be created.
		/// </summary>
		private readonly Lazy<UserLayoutSelectorControl> _selector;

		private BaseLayout _selectedLayout;
		private assayLayouts _layoutConfiguration;
		/// <summary>
		/// Maps each layout object in _layouts to the file it was loaded from or saved to;
		/// SaveLayoutFile re-keys it whenever a layout is rebuilt.
		/// </summary>
		private readonly Dictionary<BaseLayout, string> _fileNames = new Dictionary<BaseLayout, string>();
		private readonly ObservableCollection<BaseLayout> _layouts = new ObservableCollection<BaseLayout>();

		public LayoutManagementViewModel(IDependencyContainer container)
			: base(container)
		{
			// Returning early leaves _selector null, which is why the SelectedLayout setter and
			// the finalizer check for null.
			if (IsContainerDisposed) return;
			
			IsBackButtonAvailable = true;
			IsNextButtonAvailable = true;
			
			_selector = new Lazy<UserLayoutSelectorControl>(CreateLayoutSelectorControl);

			// The configuration must exist before layouts load, because validation and the
			// fallback layout in InitializeLayouts both read LayoutConfiguration.
			InitializeLayoutConfiguration();
			InitializeLayouts();
		}

		public UserLayoutSelectorControl Selector
		{
			get { return _selector.Value; }
		}

		public IEnumerable<BaseLayout> Layouts
        {
			get { return _layouts; }
        }

		public bool SingleCreateButtonMode 
		{
            get { return IsRack || HasMultiplePlateData || UsePlexContainers; }
		}

		public BaseLayout SelectedLayout
        {
			get { return _selectedLayout; }
			private set
            {
				// The reference check stops repeated notifications and keeps the selector event
				// and this setter from re-entering each other.
				if(ReferenceEquals(_selectedLayout, value)) return;

				_selectedLayout = value;
				
				RaisePropertyChanged(() => SelectedLayout);
				RaisePropertyChanged(() => SelectedLayoutIndex);
				RaisePropertyChanged(() => IsLayoutSelected);

				UpdateCanMoveNext();

				// Pushing the index back to the control keeps its highlight in line with
				// selections made in code, such as after saving a layout.
				if (_selector == null) return;
                Selector.SelectedItemIndex = SelectedLayoutIndex;
				if (SelectedLayoutIndex > -1)
					Selector.ScrollIntoView(SelectedLayoutIndex);
			}
        }

		public int SelectedLayoutIndex
		{
			// Gives -1 when nothing is selected.
			get { return _layouts.IndexOf(SelectedLayout); }
			set
			{
				// Values outside the collection are ignored, so the selection cannot be cleared
				// through the index; for example, -1 leaves the current layout selected.
				if(value > -1 && value < _layouts.Count)
				{
					SelectedLayout = _layouts[value];
				}
			}
		}

		public assayLayouts LayoutConfiguration
		{
			get { return _layoutConfiguration; }
			private set { _layoutConfiguration = value; }
		}

		public bool IsLayoutSelected
        {
			get { return SelectedLayout != null; }
        }

		public bool HasMultiplePlateData
		{
			get
			{
				var containers = Context.Builder.Containers;
				// A null container set counts as single-plate data; two or more containers give
				// true.
				return null != containers && 1 < containers.NumContainers;
			}
		}

		public bool CanEditSelectedLayout
		{
			get
			{
				return true;
			}
		}

		public bool UsePlexContainers
		{
			get { return Context.Builder.UsePlexContainers; }
		}

		IDependencyContainer ILayoutManagementViewModel.Container
		{
			get { return Container; }
		}

		public bool IsRack
		{
			get { return Context.Builder.IsRack; }
		}

		~LayoutManagementViewModel()
		{
			// The handler was attached only when the control was created, so nothing is detached
			// otherwise.
			if (_selector == null || !_selector.IsValueCreated)
				return;
			Selector.SelectedItemChanged -= OnSelectedLayoutChanged;
		}
		
        public void CreateNewLayout(UserLayoutType layout)
		{
			// Clearing the selection makes SaveLayoutFile append the new layout instead of
			// replacing an existing one.
			SelectedLayout = null;

            // Save new layout under a unique file name.
            var fileName = Paths.GenerateUnique(AssayData.LayoutsFolderPath, Guid.NewGuid().ToString(), ".assay-samplelayout", false);
			layout.SampleTypes = Context.Builder.SampleTypes;
			SaveLayoutFile(layout, fileName);
			// SaveLayoutFile catches write errors itself and returns without throwing, so this
			// line runs whether or not the file was written.
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.CreateLayout, "Layout created: " + fileName);
		}

		public void EditSelectedLayout(UserLayoutType layout)
		{
            if(SelectedLayout == null)
			{
				Log.Error("Layout was not found.");
				PopupNotificationService.Show("Layout was not found.", "NormeRex", NotificationType.Error);
				return;
            }
			// SelectedLayout is non-null here, so its file name is looked up directly. After a
			// successful write SaveLayoutFile removes the entry and adds a new key for the rebuilt
			// layout under the same file name, so the old object no longer maps to a file.
			var fileName = _fileNames[SelectedLayout];

			layout.SampleTypes = Context.Builder.SampleTypes;
			SaveLayoutFile(layout, fileName);
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditLayout, "Layout edited: " + fileName);
		}

		protected override bool CanMoveNext()
		{
			// UpdateCanMoveNext in the SelectedLayout setter re-evaluates this whenever the
			// selection changes.
			return IsLayoutSelected;
		}

		protected override void DoMoveNext()
		{
			// The builder must hold the chosen layout before the next step is resolved, because
			// GetNextStepForMeasurements and later steps read it.
			Context.Builder.Layout = SelectedLayout;
			
			RaiseNavigatingTo(GetNextStep());
		}

		private IWizardStep GetNextStep()
		{
			// Import goes through the import path, Manual goes straight to data review, and any
			// other origin is decided from the measurements.
			switch (Context.DataOrigin)
			{
				case DataOrigin.Import:
					return CreateNextStepForDataOrigin();
				case DataOrigin.Manual:
					return Container.Resolve<DataReviewStep>();
				default:
					return GetNextStepForMeasurements();
			}
		}

		private IWizardStep GetNextStepForMeasurements()
		{
			// The example-measurements step appears only when there is at least one plate matrix
			// and the selected layout places a negative or positive control somewhere.
			return Context.Builder.MeasurementMatrices.Any(matrix => matrix.Type == MatrixType.Plate) && HasUsedSpecialSampleTypes() ?
					Container.Resolve<ExampleMeasurementsStepViewModel>() :
					Container.Resolve<DataReviewStep>();
		}

		private IWizardStep CreateNextStepForDataOrigin()
		{
			// The external import step is returned directly when no import is pending, or when the
			// import is neither an Excel nor a fallback import; otherwise a progress step runs
			// ImportData first.
			if (!Context.IsImportPending ||
			    (!Context.IsExcelFileImport && !Context.IsFallbackImport))
				return StepFactory.Create<ExternalImportStep>();
			
			return StepFactory.CreateProgress(ImportData);
		}

		private IWizardStep ImportData()
		{
			// The progress step calls this; a failed import leads to a failure step that carries
			// the import's error message.
			var importResult = ImportRoutine.Import();
			if (importResult.Success)
				return StepFactory.Create<ExternalImportStep>();
			return StepFactory.CreateFailure(new ErrorDetails(importResult.ErrorMessage));
		}

		/// <summary>
		/// Returns true only if sample types defined in the selected layout
		/// contain one of their inherent (well-known) types: negative control or positive control.
		/// </summary>
		private bool HasUsedSpecialSampleTypes()
		{
			// A sample type is considered special if it is assigned
			// one of its inherent (well-known) types: negative control or positive control.
			var specialSampleTypes = SelectedLayout.SampleTypes
				.Where(st =>
				{
					// A sample type without a specified inherent type is never special.
					if (!st.InherentTypeSpecified) return false;
					var inherentType = st.InherentType;
					return (inherentType == InherentType.NegativeControl) || (inherentType == InherentType.PositiveControl);
				}).Select(st => st.Id).ToList();

			if (IsRack)
			{
				// The cast relies on rack mode holding only RackLayout items, as InitializeLayouts
				// builds in that mode.
				var rackLayout = (RackLayout) SelectedLayout;
				return rackLayout.Positions.Any(pos => specialSampleTypes.Contains(pos.TypeId));
				
			}

			// Plate layouts are searched across every container's positions, so one control
			// position in any container is enough to return true.
			var plateLayout = ((NormeRex.Data.Layout.LayoutDetails.Layout) SelectedLayout);
			System.Collections.Generic.IEnumerable<SampleInfo> sampleInfoses = plateLayout.Containers
				.SelectMany(cnt => cnt.Positions);
			return sampleInfoses.Any(pos => specialSampleTypes.Contains(pos.TypeId));
		}

		protected override void OnMoveBack()
		{
			// Going back leaves no layout or metadata from this step on the builder.
			Context.Builder.Layout = null;
			Context.BaseMetaData = null;
        }

        private void InitializeLayouts()
        {
			var sampleTypes = Context.Builder.SampleTypes;
			// Both collections are cleared together so every listed layout has exactly one file
			// entry.
			_layouts.Clear();
			_fileNames.Clear();
			var userLayouts = FileOperations.Execute(LayoutFileOperations.ImportUserLayouts, AssayData.LayoutsFolderPath);
		    var layoutType = IsRack ? LayoutType.Rack : LayoutType.Plate;
			// Keys are the parsed user layouts of the current kind, and values are their file
			// paths.
			Dictionary<UserLayoutType, string> userLayoutsOfTypes = UserLayoutHelpers.GetUserLayoutsOfTypes(userLayouts, layoutType);
            if (IsRack)
            {
                // Add all eligible rack layouts.
                foreach (var item in userLayoutsOfTypes)
                {
                    var rackLayout = LayoutDetailsFactory.ToLayoutDetailsRack(item.Key);
					// Any validation message at all excludes the layout from the list.
					if (LayoutDetailsFiltration.ValidateLayout(rackLayout, LayoutConfiguration).Any()) continue;
                    var layout = new RackLayout(sampleTypes, rackLayout.Width, rackLayout.Positions);
                    _layouts.Add(layout);
					_fileNames.Add(layout, item.Value);
                }
            }
            else
			{
				// Add all eligible plate layouts.
				foreach (var item in userLayoutsOfTypes)
				{
					var plateLayout = LayoutDetailsFactory.ToLayoutDetails(item.Key);
					if (UsePlexContainers && plateLayout.IsMultiple) continue;// do not use not-Plex layouts in PlexContainers mode
					if (LayoutDetailsFiltration.ValidateLayout(plateLayout, LayoutConfiguration).Any()) continue;
					var layout = new NormeRex.Data.Layout.LayoutDetails.Layout(sampleTypes, plateLayout.Width, plateLayout.Height, plateLayout.Containers, plateLayout.IsMultiple);
					_layouts.Add(layout);
					_fileNames.Add(layout, item.Value);
				}
			}

			// When no saved layout qualifies, a copy of the configuration's first layout is
			// written as a new file so the list is never empty.
			if (_layouts.Count == 0)
			{
				// At least one layout must be present.
				var layout = UserLayoutHelpers.GetUserLayout(LayoutConfiguration, 0).CreateCopy();
				CreateNewLayout(layout);
				// Force the Layout Administration step to appear.
				SelectedLayout = null;
			}
		}

		private UserLayoutSelectorControl CreateLayoutSelectorControl()
		{
			// The control shows the same _layouts collection, so its item indexes match
			// SelectedLayoutIndex.
			var selector = new UserLayoutSelectorControl
			{
				Columns = 2,
				Rows = 3,
				SizingMethod = ItemSizingMethod.FillWidth,
				PositionType = PositionType.Circle,
				ItemCaptions = null,
				UsePositionHeaders = true,
				ItemsBorder = 5,
				ItemsMargin = 5,
				Items = _layouts
			};

			selector.SelectedItemChanged += OnSelectedLayoutChanged;
			
			return selector;
		}

		void OnSelectedLayoutChanged(object sender, SelectedIndexChangedEventArgs e)
		{
			Context.Builder.Layout = SelectedLayout;
			// A negative index from the control is ignored, so clearing the control's selection
			// leaves SelectedLayout unchanged.
			if(e.SelectedIndex > -1)
				SelectedLayoutIndex = Selector.SelectedItemIndex;
		}

		private void SaveLayoutFile(UserLayoutType userLayout, string fileName)
		{
			BaseLayout layoutDetails;

			try
			{
				// The lambda uses the captured fileName and userLayout. It creates the target
				// directory when missing, and a path with no directory part fails with an
				// IOException that the catch below reports.
				FileOperations.Execute((string path, UserLayoutType layoutToWrite) =>
				{
					var directory = System.IO.Path.GetDirectoryName(fileName);
					if (string.IsNullOrEmpty(directory))
						throw new System.IO.IOException("Target file path is not valid.");
					if (!System.IO.Directory.Exists(directory))
						System.IO.Directory.CreateDirectory(directory);
					ModelSerializer.SerializeToFile(userLayout, fileName);
				}, fileName, userLayout);
			}
			catch (Exception ex)
			{
				Log.Error("Unable to write a layout data to the given location.", ex);
				PopupNotificationService.Show(ex.Message, "NormeRex", NotificationType.Error);
				return;
			}

			// Keeps the edit-in-place invariant. The old layout's file entry is removed and the
			// rebuilt object is keyed to the same file name. The rebuilt object then replaces the
			// old one at its index; for example, editing the item at index 2 replaces _layouts[2],
			// and the index stays 2.
			layoutDetails = LayoutDetailsFactory.ToLayoutDetailsBase(userLayout);
			if (SelectedLayout != null)
				_fileNames.Remove(SelectedLayout);
			_fileNames.Add(layoutDetails, fileName);

			// With no selection, as CreateNewLayout ensures, the new layout is appended to the end
			// of the list.
			if (SelectedLayout == null)
				_layouts.Add(layoutDetails);
			else
				_layouts[SelectedLayoutIndex] = layoutDetails;
			
			SelectedLayout = layoutDetails;
		}

		private void InitializeLayoutConfiguration()
		{
			var sampleTypes = Context.Builder.SampleTypes;

			// With no sample types, LayoutConfiguration stays null after the error is shown.
			if (sampleTypes.Length == 0)
			{
				Log.Error("Sample Types are not defined.");
				PopupNotificationService.Show("Sample Types are not defined.", "NormeRex", NotificationType.Error);
				return;
			}
			var width = Context.Width;
			var height = Context.Height;
			var defaultSpecialType = sampleTypes.Any(st => st.Id == DefaultSampleTypeId) ? DefaultSampleTypeId : sampleTypes[0].Id;
			var layout = LayoutDetailsFactory.CreateDefaultLayout(IsRack, width, height, defaultSpecialType, sampleTypes);
			LayoutConfiguration = UserLayoutHelpers.GetAssayLayout(layout);


			// Calibrator ids are stored comma-separated; for example, ids 3 and 7 give "3,7", and
			// no calibrators give an empty string.
			var list = sampleTypes.Where(st => st.IsCalibrator()).Select(st => st.Id).ToList();
			LayoutConfiguration.CalibratorIds = string.Join(",", list);
		}
	}
}
