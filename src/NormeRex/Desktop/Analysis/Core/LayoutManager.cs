using System;
using System.Linq;
using System.Windows;

using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Rack;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using System.Collections.Generic;
using NormeRex.Desktop.Security;

using LayoutType = NormeRex.Data.Xml.assayLayoutsType;

namespace NormeRex.Desktop.Analysis.Core
{
	/// <summary>Contains Layout and Container Methods</summary>
	public sealed class LayoutManager
	{
		private readonly IDependencyContainer _container;
		private readonly IProtectedFileOperations _fileOperations;
		private readonly IAssayData _assayData;
		private readonly ISecurityManagerClient _enhancedSecurity;
		private readonly ILog _log;
		private readonly AssayProtocolDataHub _dataHub;
		private readonly LayoutCheckPresenter _layoutRefinements;

		private ConfigParameters _config;
		private readonly string _layoutsPath;

		/// <summary>
		/// Backing field - Contains current container and layouts (Updated on new assay load and layout changed).
		/// </summary>
		private assayLayouts _layoutDetails;

		/// <summary>
		/// UserLayoutCollection
		/// </summary>
		private UserLayoutCollection _customUserLayouts;

		/// <summary>
		/// UserLayout
		/// </summary>
		private BaseLayout _baseLayout;

		/// <summary>
		/// Backing Field - Contains current container
		/// </summary>
		private Containers<double> _containers;

		/// <summary>
		/// Backing field for fieldcontainers.
		/// </summary>
		private FieldContainers _fieldContainers;

		/// <summary>
		/// Updated to true from Add container / subcontainer tasks.
		/// </summary>
		private bool _isInMultipleContainerMode;

		private readonly bool _isSupported3D;
		private readonly bool _is3DKineticEnabled;

		/// <summary>Set layout configuration parameters</summary>
		public event Action<ConfigParameters> LayoutConfigurationUpdated;

		private void RaiseLayoutConfigUpdated() => LayoutConfigurationUpdated?.Invoke(_config);

		public event EventHandler<PlateLayoutChangedEventArgs> UserLayoutChanged;

		private void RaisePlateLayoutChanged()
		{
			UserLayoutChanged?.Invoke(this,
						 new PlateLayoutChangedEventArgs(CurrentBaseLayout, ActiveContainerCollection));
		}

		public event EventHandler<PlateAllChangeEventArgs> PlateDataContainerChanged;

		private void RaisePlateDataContainerChanged(
			IEnumerable<MetaData> meta
			, bool avoidLongRunningMarkers
			, ContainerChange containerChanged)
		{
			_log.Debug($"LayoutManager \"{nameof(RaisePlateDataContainerChanged)}\" invoked. " +
				   $"AvoidLongRunningMarkers \"{avoidLongRunningMarkers}\". " +
					$"ContainerChange \"{containerChanged}\""
					, LastExceptionHolder.LastException);
			PlateDataContainerChanged?.Invoke(this,
						 new PlateAllChangeEventArgs(ActiveContainerCollection,
										   IsInMultipleContainerMode,
										   meta,
										   avoidLongRunningMarkers,
										   CurrentBaseLayout, containerChanged));
		}

		public event EventHandler<PlateFieldContainerChangedEventArgs> PlateDataFieldContainerChange;

		private void RaisePlateDataFieldContainerChange()
		{
			PlateDataFieldContainerChange?.Invoke(this,
						 new PlateFieldContainerChangedEventArgs(CurrentBaseLayout,
										   ActiveFieldContainersCollection));
		}

		
		internal LayoutManager(IDependencyContainer container)
		{
			_container = container ?? throw new ArgumentNullException(nameof(container));
			_log = container.Resolve<ILog>();
			_assayData = container.Resolve<IAssayData>();
			_enhancedSecurity = container.Resolve<ISecurityManagerClient>();
			_fileOperations = container.Resolve<IProtectedFileOperations>();
			_dataHub = container.Resolve<AssayProtocolDataHub>();
			_layoutRefinements = container.Resolve<LayoutCheckPresenter>();

			_isSupported3D = AssayProtocolDataHub.GetIs3DSupportedSettingsValue();
			_is3DKineticEnabled = AssayProtocolDataHub.GetIs3DKineticEnabledSettingsValue();
			_layoutsPath = _assayData.LayoutsFolderPath;
		}

		private IDependencyContainer Container => _container;

		private IProtectedFileOperations FileOperations => _fileOperations;

		private IAssayData AssayData => _assayData;

		private ISecurityManagerClient EnhancedSecurity => _enhancedSecurity;

		private ILog Log => _log;

		private AssayProtocolDataHub DataHub => _dataHub;

		private LayoutCheckPresenter LayoutRefinements => _layoutRefinements;

		/// <summary>
		/// Gets the User Layout.
		/// </summary>
		public assayLayouts LayoutDetails
		{
			get => _layoutDetails;
			private set => _layoutDetails = value;
		}

		public UserLayoutCollection CustomUserLayouts
		{
			get => _customUserLayouts;
			private set => _customUserLayouts = value;
		}

		/// <summary>
		/// Gets the current use layout.
		/// </summary>
		public NormeRex.Data.Layout.LayoutDetails.Layout CurrentLayout => _baseLayout.ToLayoutSequence(ActiveContainerCollection.NumPositions);

		public BaseLayout CurrentBaseLayout => _baseLayout;

		/// <summary>
		/// Gets the number of containers managed by the container manager.
		/// </summary>
		public int ContainerCount =>
			IsMultiplex
				? 1
				: ActiveContainerCollection.NumContainers;

		/// <summary>
		/// Gets or sets the active container collection.
		/// </summary>
		public Containers<double> ActiveContainerCollection
		{
			get => _containers;
			private set => _containers = value;
		}

		/// <summary>
		/// Gets or sets the active container fields collection.
		/// </summary>
		public FieldContainers ActiveFieldContainersCollection
		{
			get => _fieldContainers;
			private set => _fieldContainers = value;
		}

		/// <summary>
		/// True if assay is a multiplex assay.
		/// </summary>
		public bool IsMultiplex => DataHub?.Measurements.UsePlexContainers ?? false;

		/// <summary>
		/// True if in multicontainer mode.
		/// </summary>
		public bool IsInMultipleContainerMode
		{
			get => _isInMultipleContainerMode;
			private set => _isInMultipleContainerMode = value;
		}

		public bool Is3DSupported => _isSupported3D;

		public bool IsKinetic3DSupported => _is3DKineticEnabled;

		/// <summary>
		/// Looks for container data and assemble full sequence
		/// from the layout type.
		/// </summary>
		/// <param name="parameters">Assay configuration parameters.</param>
		public void ApplyConfiguration(ConfigParameters parameters)
		{
			// LayoutDetails must be set before CustomUserLayouts is built and the configuration
			// event fires. SetContainer and GetAssayConfigLayouts also read it, so this has to be
			// called before either.
			_config = parameters;
			LayoutDetails = _config.LayoutDetails;
			CustomUserLayouts = new UserLayoutCollection(parameters, FileOperations, AssayData);
			CustomUserLayouts.Initialize(_layoutsPath);
			RaiseLayoutConfigUpdated();
		}

		/// <summary>
		/// Updates the current layout and fires a notification.
		/// </summary>
		/// <param name="layout">The new layout details.</param>
		public void UpdateCurrentLayout(BaseLayout layout)
		{
			Log.Debug("User layout has changed.", LastExceptionHolder.LastException);

			if (layout != null)
			{
				// An audit entry is written only when a non-null layout replaces an existing one.
				// The first layout and a reset to null leave no audit trail.
				if (_baseLayout != null)
				{
					string auditTMessage = $"Layout changed from {_baseLayout.ConvertToSummaryData() }" +
					$" to {layout.ConvertToSummaryData()}";

					EnhancedSecurity.AddAuditTrailEntryOperation(
						"ChangeLayout"
						, auditTMessage);
				}
			}
			// The field is set before listeners are notified, so handlers read the new layout
			// through CurrentBaseLayout.
			_baseLayout = layout;

			RaisePlateLayoutChanged();

			// The layout check runs after the change is published.
			_layoutRefinements.CheckLayout();
		}

		/// <summary>
		/// Updates the container collection and fires a notification.
		/// </summary>
		/// <param name="containers">The new container collection.</param>
		/// <param name="meta">Only required if RaiseUpdateHistoryCommand from locally instanced CellLoader is to be invoked</param>
		public void UpdatePlateContainer(Containers<double> containers
			, bool forceMultipleContainerMode
			, IEnumerable<MetaData> meta = default
			, bool avoidLongRunningMarkers = false)

		{
			_log.Debug($"LayoutManager \"{nameof(UpdatePlateContainer)}\" invoked.",
					  LastExceptionHolder.LastException);

			// Field containers are resized before the new collection is stored, so listeners of
			// the field-container event see fields sized to the incoming positions and container
			// count.
			ResizeFieldContainers(containers);

			var containerChanged = SetContainer(containers, forceMultipleContainerMode);

			// Listeners get the change kind that SetContainer worked out from the old and new
			// sizes, so that call has to come before the event is raised.
			RaisePlateDataContainerChanged(meta, avoidLongRunningMarkers, containerChanged);

			DataHub.RaiseContainerIdsChanged(DataHub.GetContainerIDs());

			LayoutRefinements.CheckLayout();
		}

		/// <summary>
		/// Sets the active container collection and works out how the container changed.
		/// </summary>
		/// <param name="container">contianers with new sizes.</param>
		/// <param name="forceMultipleContainerMode">Whether to force multiple containers</param>
		private ContainerChange SetContainer(Containers<double> container
			, bool forceMultipleContainerMode)
		{
			// -1 stands for "no collection" on either side, so the strip-height logic can tell a
			// first or cleared load apart from a real resize.
			var oldSize = _containers?.NumPositions ?? -1;

			var newSize = container?.NumPositions ?? -1;

			ActiveContainerCollection = container;

			// Multiple-container mode turns on when it is forced or when the collection holds more
			// than one container. A null collection without the force flag leaves it off.
			IsInMultipleContainerMode = forceMultipleContainerMode ||
			                            (ActiveContainerCollection != null &&
			                             ActiveContainerCollection.Count > 1);

			// Only a strip layout on its second or later load with a new position count is classed
			// as Count or Height. A first load (old size -1), a cleared collection (new size -1),
			// an unchanged size or any other layout type is reported as Data.
			if (LayoutDetails.Type == LayoutType.Rack && oldSize != newSize &&
				oldSize != -1 && newSize != -1)
			{
				// Rows are rounded up, so a partly filled last row still counts as a row. With a
				// width of 12, 90 and 96 positions both give 8 rows (Count), while 90 and 100 give
				// 8 and 9 rows (Height). This divides by _baseLayout.Width, so a layout has to be
				// set before a strip container is resized.
				int oldRowCount =
					(int)Math.Ceiling((double)oldSize / _baseLayout.Width);
				int newRowCount =
					(int)Math.Ceiling((double)newSize / _baseLayout.Width);

				return oldRowCount == newRowCount ? ContainerChange.Count : ContainerChange.Height;
			}

			return ContainerChange.Data;
		}



		/// <summary>
		/// Resizes ResizeFieldContainers
		/// </summary>
		private void ResizeFieldContainers(Containers<double> container)
		{
			if (ActiveFieldContainersCollection == null || container == null)
				return;

			//If one of these two is true we have to raise an event to make the view update the field grid
			if (ActiveFieldContainersCollection.ResizeMatrices(DataHub.Measurements, container.NumPositions) |
				ActiveFieldContainersCollection.ResizeContainers(DataHub.Measurements, container.Count))
			{
				RaisePlateDataFieldContainerChange();
			}
		}	

		/// <summary>
		/// Saves the Fieldcontainer results
		/// </summary>
		public void UpdateFieldContainerOutput(FieldContainers containers)
		{
			// The stored collection is replaced outright rather than merged, and views are told to
			// redraw the field grid.
			_fieldContainers = containers;
			RaisePlateDataFieldContainerChange();
		}

		/// <summary>
		/// Gets the Layouts from the current <see cref="ConfigParameters"/> that the
		/// Layout was loaded from. This layout selection would have been made by the
		/// assay developer.
		/// </summary>
		/// <returns><see cref="Tuple{BaseLayout,IList}"/> Primary Layout and Alternative Layouts</returns>
		/// <exception cref="AssayDataInvalidException">Thrown if the layouts can not be parsed correctly.</exception>
		public Tuple<BaseLayout, IList<BaseLayout>> GetAssayConfigLayouts()
		{
			// Items holds the primary layout first, followed by any alternatives. A missing or
			// empty list throws instead of returning a tuple with no primary layout.
			var assayConfigLayoutElements = _config.LayoutDetails.Items;
			if (assayConfigLayoutElements == null || assayConfigLayoutElements.Length < 1)
			{
				throw new AssayDataInvalidException(
					message: "AssayConfig Layouts element is missing or incorrect.",
					innerException:
					LastExceptionHolder.LastException);
			}

			//Get the Layout Elements (Primary is first, Alternatives after it)
			List<BaseLayout> layoutElements =
				assayConfigLayoutElements.Select
				(selector: (userDefObject, index) =>
					LayoutDetailsFactory.ToLayoutDetailsBase(
						LayoutDetails.GetUserLayout(index)))
					.ToList();

			// Alternatives are returned as an array, which can be empty when only a primary layout
			// is configured.
			return new Tuple<BaseLayout, IList<BaseLayout>>(
				layoutElements[0]
				, layoutElements.Skip(1).ToArray());
		}

		/// <summary>
		/// Populates the flagged positions.
		/// </summary>
		/// <param name="flaggedPositions">The flagged positions.</param>
		public void PopulateFlaggedPositions(
			Dictionary<int, Dictionary<int, int[]>> flaggedPositions)
		{
			// With no containers loaded there is nothing to flag, and the dictionary is left
			// unread.
			if (ActiveContainerCollection == null)
				return;

			for (int i = 0; i < ActiveContainerCollection.Count; i++)
			{
				TrySetFlaggedPositionOnContainer(flaggedPositions, i);
			}
		}

		/// <summary>
		/// Includes customisation for multiplex data.
		/// Attempt to set all fields as flagged or not flagged, if incoming flaggedFields
		/// dictionary contains no data for any container and matrix combinations, the field
		/// does not get changed and retains what was set previously.
		/// </summary>
		private void TrySetFlaggedPositionOnContainer(
			Dictionary<int, Dictionary<int, int[]>> flaggedPositions,
			int containerNumber)
		{
			for (int matrixPosition = 0; matrixPosition < ActiveContainerCollection[containerNumber].Count;
				matrixPosition++)
			{
				TrySetFlaggedPositionOnMatrix(flaggedPositions, containerNumber, matrixPosition);
			}
		}

		/// <summary>
		/// Attempt to set all fields as flagged or not flagged, if incoming flaggedFields
		/// dictionary contains no data for any container and matrix combinations, the field
		/// does not get changed and retains what was set previously.
		/// </summary>
		private void TrySetFlaggedPositionOnMatrix(
			Dictionary<int, Dictionary<int, int[]>> flaggedPositions,
			int containerNumber,
			int matrixPosition)
		{
			int[] fieldsContainers = Array.Empty<int>();

			// Keys in the incoming dictionaries are 1-based for containers, matrices and fields,
			// while the loops are 0-based, so each index is shifted by one before lookup.
			if (flaggedPositions.ContainsKey(containerNumber + 1))
			{
				if (flaggedPositions[containerNumber + 1].ContainsKey(matrixPosition + 1))
				{
					fieldsContainers = flaggedPositions[containerNumber + 1][matrixPosition + 1];
				}
			}

			var positions = ActiveContainerCollection[containerNumber][matrixPosition].AsEnumerable().ToList();

			for (int index = 0; index < positions.Count; index++)
			{
				// Every field of the matrix is rewritten. A matrix with no entry gets an empty
				// list, which clears all its flags rather than keeping the old ones.
				positions[index].IsFlagged = fieldsContainers.Contains(index + 1);
			}
		}

		/// <summary>
		/// Populates the flagged datapoints.
		/// </summary>
		/// <param name="flaggedPoints">The flagged datapoints.</param>
		public void PopulateFlaggedPoints(IEnumerable<DataPointReference> flaggedPoints)
		{
			if (ActiveContainerCollection == null)
				return;  //Nothing to flag

			// The points are copied to an array before being applied. A null sequence throws here.
			FlaggedPointHandler.ApplyFlaggedPoints(ActiveContainerCollection, flaggedPoints.ToArray());
		}

		/// <summary>
		/// Returns the Total of all positions for a container multiplied by the number of containers.
		/// </summary>
		public int GetTotalPositionsForFirstMatrixInAllContainers()
		{
			// This assumes every container has the same number of positions. It throws when no
			// collection is set.
			return ActiveContainerCollection.NumPositions * ActiveContainerCollection.NumContainers;
		}
	}
}
