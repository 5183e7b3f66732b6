/*
 * Builds the report content for the curve-data table of a curve-fit transform, using the
 * transform's first input and output matrices and the chosen sample references. Each static
 * factory runs the private constructor and then sets the parameter name, replicate options and
 * icon type through an object initializer. The constructor stores the sample references, matrix
 * facades, units and display names in a fixed order, because later steps read earlier results. The
 * row background strategy is built through Lazy, so it is computed the first time
 * BackgroundStrategy is read. Input names come from the distinct container indices of all sample
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting
{
	/// <summary>
	/// Report content describing the curve data of a concentration or dose transform.
	/// </summary>
	internal class CurveDataReportContent : SampleTableReportContent, IReportContent
	{
		private const string InputsLabel = "Inputs";
		private const string InputsMarker = "*";

		private readonly ISampleReference[] _sampleReferences;
		private readonly int _zContainerIndex;
		private readonly Transform _transform;
		private readonly string[] _inputMatrixNames;
		private readonly string _units;
		private readonly string _inputMatrixId;
		private readonly IMatrixFacade _inputMatrix;
		private readonly string _inputMatrixName;
		private readonly string _outputMatrixId;
		private readonly IMatrixFacade _outputMatrix;
		private readonly string _outputMatrixName;
		private readonly bool _isSinglicate;
		private readonly Lazy<RowBackgroundStrategy> _backgroundStrategy;

		private CurveDataReportContent(IProcessorData host, IEnumerable<ISampleReference> sampleReferences,
			Transform transform, int zContainerIndex)
			: base(transform.Matrices.Output[0].Id)
		{
			_sampleReferences = sampleReferences.ToArray();
			_transform = transform;
			_zContainerIndex = zContainerIndex;
			// A sample with fewer than two positions has no replicates. All returns true on an
			// empty list, so no samples also counts as singlicate.
			_isSinglicate = _sampleReferences.All(s => s.Positions.Count < 2);
			_inputMatrixId = transform.Matrices.Input[0].Id;
			_outputMatrixId = transform.Matrices.Output[0].Id;
			// These lookups go through InputMatrixId and OutputMatrixId, which read the fields set
			// just above, so those two assignments must come first.
			_inputMatrix = host.MatricesInfo[InputMatrixId];
			_outputMatrix = host.MatricesInfo[OutputMatrixId];

			var outputMatrix = OutputMatrix;
			_units = outputMatrix == null ? TextValueHolder.TextValue : outputMatrix.GetUnits(ZContainerIndex);

			// Order matters here: GetInputMatrixName reads InputMatrixNames through
			// HasMultipleInputs, and GetOutputMatrixName reads Units, which is set above.
			_inputMatrixNames = GetInputMatrixNames();
			_inputMatrixName = GetInputMatrixName();
			_outputMatrixName = GetOutputMatrixName();
			_backgroundStrategy = new Lazy<RowBackgroundStrategy>(CreateBackgroundStrategy);
		}

		public string ParameterName { get; private set; }

		public ShapeIconType SampleIconType { get; private set; }

		public IReadOnlyCollection<ISampleReference> SampleReferences
		{
			get { return _sampleReferences; }
		}

		public int ZContainerIndex
		{
			get { return _zContainerIndex; }
		}

		private Transform Transform
		{
			get { return _transform; }
		}

		private string[] InputMatrixNames
		{
			get { return _inputMatrixNames; }
		}

		private bool HasMultipleInputs
		{
			// Container indices are already distinct, but two containers can share a name. For
			// example, containers 0 and 1 both named "Signal" give one distinct name, so this
			// returns false.
			get { return InputMatrixNames.Distinct().Count() > 1; }
		}

		public string Units
		{
			get { return _units; }
		}

		public string InputMatrixId
		{
			get { return _inputMatrixId; }
		}

		private IMatrixFacade InputMatrix
		{
			get { return _inputMatrix; }
		}

		public string InputMatrixName
		{
			get { return _inputMatrixName; }
		}

		public string OutputMatrixId
		{
			get { return _outputMatrixId; }
		}

		private IMatrixFacade OutputMatrix
		{
			get { return _outputMatrix; }
		}

		public string OutputMatrixName
		{
			get { return _outputMatrixName; }
		}

		private bool IsSinglicate
		{
			get { return _isSinglicate; }
		}

		public bool IncludeInputAverage { get; private set; }

		private bool CalculateFromReplicates { get; set; }

		public bool ReplicatesEnabled
		{
			get { return CalculateFromReplicates; }
		}

		public bool UsesReplicatesOnly
		{
			// True only when at least one sample has two or more positions and replicate
			// calculation is on.
			get { return !IsSinglicate && CalculateFromReplicates; }
		}

		public bool ReplicateCalculation
		{
			get { return CalculateFromReplicates; }
		}

		public RowBackgroundStrategy BackgroundStrategy
		{
			get { return _backgroundStrategy.Value; }
		}

		public static CurveDataReportContent CreateConcentrationContent(IProcessorData host,
			IReadOnlyCollection<ISampleReference> sampleReferences, Transform transform, int zContainerIndex)
		{
			// The cast throws InvalidCastException if the transform's settings are not standard
			// curve fit settings.
			var settings = (StandardCurveFitSettings)transform.Settings.Item;
			var calculateFromReplicates = settings.CalculateFrom == CurveFitCalculateFrom.Replicates;
			var includeInputAverage = settings.FitToStandard == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Average;

			return new CurveDataReportContent(host, sampleReferences, transform, zContainerIndex)
			{
				ParameterName = "Conc.",
				IncludeInputAverage = includeInputAverage,
				CalculateFromReplicates = calculateFromReplicates,
				SampleIconType = ShapeIconType.None
			};
		}

		public static CurveDataReportContent CreateDoseContent(IProcessorData host,
			IReadOnlyCollection<ISampleReference> sampleReferences, Transform transform, int zContainerIndex)
		{
			var iconType = ((DoseResponseCurvesSettings)transform.Settings.Item).TableSampleIcons == TableSampleIcons.SampleType
				? ShapeIconType.Automatic
				: ShapeIconType.None;

			// Dose content always calculates from replicates and never includes the input average.
			return new CurveDataReportContent(host, sampleReferences, transform, zContainerIndex)
			{
				ParameterName = "Dose",
				IncludeInputAverage = false,
				CalculateFromReplicates = true,
				SampleIconType = iconType
			};
		}

		private RowBackgroundStrategy CreateBackgroundStrategy()
		{
			// Settings without limits give no row shading.
			var limits = Transform.Settings.Item as ICurveFitWithLimits;
			if (limits == null)
				return RowBackgroundStrategy.None;

			var accuracy = new RangeLimitSettings(OutputMatrixId, limits.LimitAccuracy);
			// Without replicates only the accuracy range is applied. Otherwise the precision limit
			// is checked against the input or output matrix, as LimitPrecisionPcvSource selects.
			if (IsSinglicate)
				return RowBackgroundStrategy.Accuracy(accuracy);

			var precisionMatrixId = limits.LimitPrecisionPcvSource == LimitPrecisionPcvSource.Input
				? InputMatrixId
				: OutputMatrixId;
			return RowBackgroundStrategy.PrecisionAndAccuracy(
				new RangeLimitSettings(precisionMatrixId, limits.LimitPrecisionPcv), accuracy);
		}

		private string[] GetInputMatrixNames()
		{
			// For example, positions with container indices 2, null and 2, with a default
			// ZContainerIndex of 0, give indices 0 and 2. Those map to the names of containers 0
			// and 2, in ascending index order.
			return SampleReferences
				.SelectMany(s => s.Positions)
				.Select(p => GetContainerIndex(p))
				.Distinct()
				.OrderBy(i => i)
				.Select(i => GetInputName(i))
				.ToArray();
		}

		private string GetInputMatrixName()
		{
			if (!HasMultipleInputs)
				return InputMatrixNames.Length > 0 ? InputMatrixNames[0] : string.Empty;

			// The "Inputs *" header is paired with the note from GetInputNotes, which starts with
			// the same marker.
			return InputsLabel + " " + InputsMarker;
		}

		private string GetOutputMatrixName()
		{
			var units = !string.IsNullOrEmpty(Units) ? " (" + Units + ")" : string.Empty;
			var name = OutputMatrix.Name;
			// This shortens the name to match the "Conc." parameter name. With units "U", the
			// result is "Conc. (U)" followed by a line break and "(Calc.)".
			if (name == "Concentration")
				name = "Conc.";

			return name + units + Environment.NewLine + "(Calc.)";
		}

		public IEnumerable<string> GetInputNotes()
		{
			// Yields nothing for a single input. Otherwise it yields one note that lists every
			// input name as CSV, formatted with CultureHolder.Culture.
			if (HasMultipleInputs)
			{
				yield return InputsMarker + " " + InputsLabel + " - The curve data originated from input matrices: "
					+ CsvFormatter.ConvertToCsv(InputMatrixNames, CultureHolder.Culture);
			}
		}

		#region IReportContent Members

		public int UTransformNumber { get; set; }

		public int ZPlateIndex { get; set; }

		public string ID { get; set; }

		#endregion

		private int GetContainerIndex(IPositionReference position)
		{
			// A position without its own container index falls back to the content's
			// ZContainerIndex.
			return position.ZContainerIndex ?? ZContainerIndex;
		}

		private string GetInputName(int containerIndex)
		{
			return InputMatrix.GetName(containerIndex);
		}
	}
}
