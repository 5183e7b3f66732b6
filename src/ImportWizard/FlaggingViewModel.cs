/*
 * Keeps an observable list of flag entries in step with the flagged points and positions held by
 * an assay protocol data hub, and spreads a user's flag change across the current multi-selection.
 * The constructor subscribes to the hub, context and permission events, then builds the first list
 * from the run details. Later hub events either reset or clear entries and then refill them from
 * fresh references, matching existing entries by reference. User edits flow back through
 * OnFlaggedStateSetByUser, which pushes the change to the hub while a shared guard flag stops the
 * hub's resulting events from rebuilding the list.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
#nullable enable
namespace ImportWizard
{
	internal partial class FlaggingViewModel : ViewModelBase
	{
		private readonly ISecurityManagerClient enhancedSecurity;

		private const string containersPropertyName = "Containers";

		private readonly AssayProtocolDataHub dataHub;

		private readonly IProtocolOperationsPermissions permissions;

		private readonly PropertyEditorExternalContext context;

		private readonly ObservableCollection<FlagViewModel> flaggingData = new ObservableCollection<FlagViewModel>();

		/// <summary>
		/// True only while OnFlaggedStateSetByUser is writing to the hub, so the three hub handlers
		/// ignore the events it causes.
		/// </summary>
		private bool selfMadeChange;

		private List<FlagViewModel>? selectedFlags;

		private readonly RelayCommand<IList> selectionChangedCommand;

		public ISecurityManagerClient EnhancedSecurity => enhancedSecurity;

		private IProtocolOperationsPermissions Permissions => permissions;

		private PropertyEditorExternalContext Context => context;

		/// <summary>
		/// When the hub has no measurements, both container options are passed as false.
		/// </summary>
		public string? ContainerType => ContainerNamingHelper.GetContainerId(dataHub.Measurements?.UsePlexContainers ?? false, dataHub.Measurements?.IsRack ?? false);

		public bool IsAllMatricesEndpoint
		{
			get
			{
				SupportedMeasurements? measurements = dataHub.Measurements;
				// With measurements present but no matrices, All returns true.
				return measurements != null && measurements.Matrices.All((Matrix m) => m.Type == MatrixType.Sample);
			}
		}

		public IEnumerable<FlagViewModel> FlaggingData => flaggingData;

		public List<FlagViewModel>? SelectedFlags
		{
			get
			{
				return selectedFlags;
			}
			set
			{
				selectedFlags = value;
				RaisePropertyChanged(() => SelectedFlags);
			}
		}

		public bool CanFlag
		{
			get
			{
				// Both checks must pass; the security check runs with audit trail and
				// notifications turned off.
				if (Permissions.CanModifyInputData)
				{
					return EnhancedSecurity.CanPerformOperation(Operations.FlagSample, addToAuditTrail: false, showNotifications: false);
				}
				return false;
			}
		}

		public RelayCommand<IList> SelectionChangedCommand => selectionChangedCommand;

		public FlaggingViewModel(AssayProtocolDataHub dataHub, ISecurityManagerClient enhancedSecurity, PropertyEditorExternalContext context, IProtocolOperationsPermissions permissions)
		{
			this.enhancedSecurity = enhancedSecurity ?? throw new ArgumentNullException("enhancedSecurity");
			this.permissions = permissions ?? throw new ArgumentNullException("permissions");
			selectionChangedCommand = new RelayCommand<IList>(OnSelectionChanged);
			this.dataHub = dataHub ?? throw new ArgumentNullException("dataHub");
			this.context = context;
			Context.PropertyChanged += OnContextChanged;
			this.dataHub.FlaggedPointChanged += OnFlaggedPointChanged;
			this.dataHub.FlaggedPositionsChanged += OnFlaggedPositionsChanged;
			this.dataHub.FlaggedDataUpdateRequired += OnFlaggedDataUpdateRequired;
			SubscribeToEditorFlags();
			// Removing before adding keeps this instance's handler attached once.
			Permissions.PermissionsChanged -= Permissions_PermissionsChanged;
			Permissions.PermissionsChanged += Permissions_PermissionsChanged;
			// The initial list comes from the run details, with one new entry per reference and no
			// duplicate matching.
			FillFlaggedPointsAndPositions();
		}

		private void Permissions_PermissionsChanged(object? sender, EventArgs e)
		{
			RaisePropertyChanged("CanFlag");
		}

		private void OnSelectionChanged(IList? list)
		{
			// A null list leaves the selection empty and raises no property change.
			selectedFlags = new List<FlagViewModel>();
			if (list == null)
			{
				return;
			}
			foreach (object item in list)
			{
				selectedFlags.Add((FlagViewModel)item);
			}
			RaisePropertyChanged(() => SelectedFlags);
		}

		private void OnContextChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals(containersPropertyName))
			{
				// Container name changes reach every existing entry, so matrix ids follow renamed
				// containers.
				List<string> namesOfMatrices = Context!.Containers!.NamesOfMatrices;
				foreach (FlagViewModel flaggingDatum in flaggingData)
				{
					flaggingDatum.SetMatrixId(namesOfMatrices);
				}
			}
		}

		private void OnFlaggedPositionsChanged(object sender, FlaggedPositionsChangedEventArgs e)
		{
			if (!selfMadeChange)
			{
				IEnumerable<DataPointReference> flaggedPositionsReferences = RunDetailsHelpers.GetFlaggedPositionsReferences(dataHub.GetRunDetails());
				// A forced clear drops every entry, points included; otherwise only position
				// entries are reset to unflagged and kept for reuse.
				if (e.ForceClearFlagView)
				{
					ClearPositionFlags();
				}
				else
				{
					ResetStateForFlagType(CoordinateMode.Position);
				}
				// Matching entries are turned back on, and unmatched references get new entries.
				FillFlaggedPointsAndPositions(flaggedPositionsReferences);
			}
		}

		private void OnFlaggedPointChanged()
		{
			if (!selfMadeChange)
			{
				IEnumerable<DataPointReference> flaggedPointsReferences = RunDetailsHelpers.GetFlaggedPointsReferences(dataHub.GetRunDetails());
				// Only point entries are reset, so position flags stay as they were.
				ResetStateForFlagType(CoordinateMode.Point);
				FillFlaggedPointsAndPositions(flaggedPointsReferences);
			}
		}

		private void OnFlaggedDataUpdateRequired()
		{
			if (!selfMadeChange)
			{
				DataPointReference[] flags = dataHub.GetFlags();
				// The full flag set from the hub replaces the list, so every entry is rebuilt.
				ClearPositionFlags();
				FillFlaggedPointsAndPositions(flags);
			}
		}

		private void ClearPositionFlags()
		{
			foreach (FlagViewModel flaggingDatum in flaggingData)
			{
				// Handlers are detached before clearing so removed entries no longer call back
				// into this view model.
				flaggingDatum.FlagChanged -= OnFlaggedStateSetByUser;
			}
			flaggingData.Clear();
		}

		private void ResetStateForFlagType(CoordinateMode type)
		{
			foreach (FlagViewModel flaggingDatum in flaggingData)
			{
				if (flaggingDatum.FlagType == type)
				{
					flaggingDatum.SetStatus(false);
				}
			}
		}

		private void FillFlaggedPointsAndPositions(IEnumerable<DataPointReference> points)
		{
			foreach (DataPointReference point in points)
			{
				// This is a linear search, so for example a reference already shown as flagged is
				// switched back on instead of being added a second time.
				FlagViewModel flagInformation = flaggingData.FirstOrDefault((FlagViewModel f) => f.IsSameReference(point));
				if (flagInformation != null)
				{
					flagInformation.SetStatus(true);
				}
				else
				{
					CreateFlagInformation(point);
				}
			}
		}

		private void FillFlaggedPointsAndPositions()
		{
			foreach (DataPointReference flaggedPointsAndPosition in RunDetailsHelpers.GetFlaggedPointsAndPositions(dataHub.GetRunDetails()))
			{
				CreateFlagInformation(flaggedPointsAndPosition);
			}
		}

		private void CreateFlagInformation(DataPointReference point)
		{
			// Create can return null, and such references get no entry.
			FlagViewModel flagInformation = FlagViewModel.Create(point, Context!);
			if (flagInformation != null)
			{
				flagInformation.FlagChanged += OnFlaggedStateSetByUser;
				flaggingData.Add(flagInformation);
			}
		}

		private void OnFlaggedStateSetByUser(FlagReference flag)
		{
			// The guard is set before the hub call so the hub events it raises during this method
			// are ignored.
			selfMadeChange = true;
			bool chartFlagged = dataHub.SetChartFlagged(flag);
			// Every selected entry whose status differs from the new state is set to match it, so
			// flagging one row of a multi-selection flags them all.
			if (SelectedFlags?.Any((FlagViewModel f) => f.Status != flag.FlagState) == true)
			{
				foreach (FlagViewModel item in SelectedFlags.Where((FlagViewModel f) => f.Status != flag.FlagState))
				{
					item.Status = flag.FlagState;
				}
			}
			selfMadeChange = false;
			// Raised after the guard is cleared, once the hub and all selected entries hold the
			// new state.
			RaisePlatesFlagsChanged();
		}
	}
}
