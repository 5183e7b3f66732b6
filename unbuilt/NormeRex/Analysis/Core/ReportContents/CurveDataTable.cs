/*
 * Describes a curve data table for a report, set up by one of two factories for standard curve
 * fits or dose response curves. Each factory fixes the parameter label, replicate options and
 * sample icon after the private constructor has run. The constructor takes the first input and
 * output matrices of the transform from the processor context, then derives units, the singlicate
 * flag and the column header names in a fixed order. The row background strategy is built lazily
 * from the curve fit limits, and GetNotes adds a footnote whenever the samples draw on more than
 * one input matrix name.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.ReportContents
{
    internal class CurveDataTable : IReportContent
    {
        /// <summary>
        /// Together with Star this forms the header "Inputs *", and GetNotes starts its footnote
        /// with the same Star, which ties the header to the note.
        /// </summary>
        private const string MultipleInputMatrixName = "Inputs";
        private const string Star = "*";
        private readonly ISampleReference[] _samples;
        /// <summary>
        /// Lazy, so BuildRowBackgroundStrategy runs only on the first read of
        /// RowBackgroundStrategy, after the constructor and the factory initializer have set every
        /// value it reads.
        /// </summary>
        private readonly System.Lazy<RowBackgroundStrategy> _rowBackgroundStrategyBuilder;
        
        public string ParameterName { get; private set; }
        public ShapeIconType SampleIconType { get; private set; }

        public IReadOnlyCollection<ISampleReference> Samples => _samples;

        public int ZContainerIndex { get; }

        private Transform Transform { get; }

        private string[] InputMatrixNames { get; }
        /// <summary>
        /// Compares names, not container indices: names {"A", "A"} give false, {"A", "B"} give
        /// true.
        /// </summary>
        private bool HasDifferentInputMatricesNames => InputMatrixNames.Distinct().Count() > 1;

        public string Units { get; }

        public string InputMatrixId { get; }
        private IMatrixFacade InputMatrix { get; }
        public string InputMatrixName { get; }

        public string OutputMatrixId { get; }
        private IMatrixFacade OutputMatrix { get; }
        public string OutputMatrixName { get; }
        
        /// <summary>
        /// True when every sample has fewer than two positions, and also when there are no samples,
        /// since All on an empty array returns true.
        /// </summary>
        private bool IsSinglicate { get; }

        public bool IncludeInputAverage { get; private set; }        
        private bool CalculateFromReplicates { get; set; }

        public bool ShowOutputReplicates => CalculateFromReplicates;
        /// <summary>
        /// Percent CV needs at least two replicates, so it is left out for singlicate tables even
        /// when replicates are used.
        /// </summary>
        public bool IncludeOutputPCV => !IsSinglicate && CalculateFromReplicates;
        public bool IncludeOutputSE => CalculateFromReplicates;

        public RowBackgroundStrategy RowBackgroundStrategy => _rowBackgroundStrategyBuilder.Value;

        public static CurveDataTable CreateForSCF(IProcessorData context, IReadOnlyCollection<ISampleReference> samples, Transform transform, int zContainerIndex)
        {
            // The cast throws InvalidCastException if the transform settings are not
            // StandardCurveFitSettings.
            var settings = (StandardCurveFitSettings)transform.Settings.Item;

            var calculateFromReplicates = settings.CalculateFrom == CurveFitCalculateFrom.inputReplicates;
            var includeInputAverage = settings.FitToStandard == StandardCurveFitSettingsFitToStandard.averageReplicates;

            return new CurveDataTable(context, samples, transform, zContainerIndex)
            {
                ParameterName = "Conc.",
                IncludeInputAverage = includeInputAverage,
                CalculateFromReplicates = calculateFromReplicates,
                SampleIconType = ShapeIconType.square
            };
        }

        public static CurveDataTable CreateForDRC(IProcessorData context, IReadOnlyCollection<ISampleReference> samples, Transform transform, int zContainerIndex)
        {
            var drcSettings = (DoseResponseCurvesSettings)transform.Settings.Item;

            // Only TableSampleIcons.diamond gives a diamond; any other value falls back to a
            // square.
            var sampleIcon = drcSettings.TableSampleIcons == TableSampleIcons.diamond ? ShapeIconType.diamond : ShapeIconType.square;

            // Dose response tables always calculate from replicates and never include the input
            // average.
            return new CurveDataTable(context, samples, transform, zContainerIndex)
            {
                ParameterName = "Dose",
                IncludeInputAverage = false,
                CalculateFromReplicates = true,
                SampleIconType = sampleIcon
            };
        }

        private CurveDataTable(IProcessorData context, IEnumerable<ISampleReference> samples, Transform transform, int zContainerIndex)
        {
            // Materialized once, so the All and SelectMany passes below and the Samples property
            // all see the same set.
            _samples = samples.ToArray();
            Transform = transform;
            ZContainerIndex = zContainerIndex;

            IsSinglicate = _samples.All(s => s.Positions.Count < 2);

            // Only the first input and first output matrix are used, and an empty Input or Output
            // list throws here.
            InputMatrixId = transform.Matrices.Input[0].Id;
            OutputMatrixId = transform.Matrices.Output[0].Id;
            InputMatrix = context.MatricesInfo[InputMatrixId];
            OutputMatrix = context.MatricesInfo[OutputMatrixId];
            
            // Units stays null when OutputMatrix is null.
            Units = OutputMatrix?.GetUnits(ZContainerIndex);

            // Order matters: BuildInputMatrixName reads InputMatrixNames through
            // HasDifferentInputMatricesNames, and BuildOutputMatrixName reads Units.
            InputMatrixNames = EnumerateInputMatrixNames();
            InputMatrixName = BuildInputMatrixName();
            OutputMatrixName = BuildOutputMatrixName();
            _rowBackgroundStrategyBuilder = new System.Lazy<RowBackgroundStrategy>(BuildRowBackgroundStrategy);
        }

        private RowBackgroundStrategy BuildRowBackgroundStrategy() 
        {
            var settings = Transform.Settings.Item as ICurveFitWithLimits;

            // Settings that do not implement ICurveFitWithLimits get no row colouring.
            if (settings is null) 
            {
                return RowBackgroundStrategy.None;
            }

            var outputSettings = new RangeLimitSettings(OutputMatrixId, settings.LimitAccuracy);

            // With no replicates there is no precision to check, so only the accuracy limit
            // against the output matrix applies.
            if (IsSinglicate) 
            {
                return RowBackgroundStrategy.Accuracy(outputSettings);
            }
            
            // The PCV limit is checked against the input matrix only when its source is
            // inputSampleGroups; in every other case it is checked against the output matrix.
            var inputMatrixId = settings.LimitPrecisionPcvSource == LimitPrecisionPcvSource.inputSampleGroups ? InputMatrixId : OutputMatrixId;
            var inputSettings = new RangeLimitSettings(inputMatrixId, settings.LimitPrecisionPcv);

            return RowBackgroundStrategy.PrecisionAndAccuracy(inputSettings, outputSettings);
        }

        private string[] EnumerateInputMatrixNames()
        {
            // Each position's container index is used, or the table's own index when that is null,
            // then deduplicated and sorted. For example, containers 2, null and 0 with
            // ZContainerIndex 1 give indices 0, 1, 2. The names can still repeat, because
            // duplicates are removed by index, not by name.
            return Samples
                .SelectMany(s => s.Positions)
                .Select(s => s.ZContainerIndex ?? ZContainerIndex)
                .Distinct()
                .OrderBy(c => c)
                .Select(i => InputMatrix.GetName(i))
                .ToArray();
        }

        private string BuildInputMatrixName()
        {
            if (!HasDifferentInputMatricesNames)
            {
                // With no samples this array is empty, so the name for the table's own container is used.
                return InputMatrixNames.Length > 0 ? InputMatrixNames[0] : InputMatrix.GetName(ZContainerIndex);
            }

            // Gives "Inputs *" when the names differ.
            return MultipleInputMatrixName + " " + Star;
        }

        private string BuildOutputMatrixName()
        {
            // For Units "ng/mL" this gives " (ng/mL)"; an output matrix named "Concentration" then
            // becomes "Conc. (ng/mL)" with "(Calc.)" on the next line.
            var units = !string.IsNullOrEmpty(Units) ? " (" + Units + ")" : string.Empty;
            var matrixName = OutputMatrix.Name;

            if (matrixName == "Concentration")
            {
                matrixName = "Conc.";
            }

            return $"{matrixName}{units}{System.Environment.NewLine}(Calc.)";
        }

        public IEnumerable<string> GetNotes()
        {
            // When all input names match, the sequence is empty.
            if (HasDifferentInputMatricesNames)
            {
                yield return $"{Star} Inputs - The curve data originated from input matrices: {CsvFormatter.ConvertToCsv(InputMatrixNames)}";
            }
        }

        public int UTransformNumber { get; set; }
        public int ZPlateIndex { get; set; }
        public string ID { get; set; }
    }
}
