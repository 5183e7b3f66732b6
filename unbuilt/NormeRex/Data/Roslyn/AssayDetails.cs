/*
 * Gives report scripts read access to assay data by passing calls through to the wrapped
 * IProcessorData and its MatrixTransformAnalysis. Members that would change the configuration, or
 * that only event scripts may use, throw PropertyNotAvailableException. The public constructor
 * also takes the evaluator used for sample values. The internal constructor leaves EvaluatorFacade
 * null, and GetSampleValue then returns an empty string.
 */
namespace NormeRex.Data.Roslyn
{
    using NormeRex.Data.Interfaces;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Report;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Scripts;
    using System;
    using System.Linq;

    public class AssayDetails : MarshalByRefObject, IAssayDetails
    {
        private readonly IProcessorData _processorData;

        /// <summary>
        /// Chains to the internal constructor first, so the processor data null check runs before
        /// the evaluator check.
        /// </summary>
        public AssayDetails(IProcessorData processorData, IEvaluatorFacade evaluatorFacade) : this(processorData)
        {
            EvaluatorFacade = evaluatorFacade ?? throw new ArgumentNullException(nameof(evaluatorFacade));
        }

        internal AssayDetails(IProcessorData processorData)
        {
            _processorData = processorData ?? throw new ArgumentNullException(nameof(processorData));
        }

        public IEvaluatorFacade EvaluatorFacade { get; set; }
        public IProcessorData ProcessorData { get { return _processorData; } }
        /// <summary>
        /// These properties read through ProcessorData on every access, and nothing is cached here.
        /// </summary>
        public Layout LayoutDetails { get { return ProcessorData.LayoutDetails; } }
        public Containers<double> Containers { get { return ProcessorData.Containers; } }
        public SupportedMeasurements Measurements { get { return ProcessorData.Measurements; } }
        public MatrixTransformAnalysis MatrixTransformAnalysis { get { return ProcessorData.MatrixTransformAnalysis; } }
        public string AssayProtocolFilePath => throw new PropertyNotAvailableException("Property AssayProtocolFilePath available only for event scripts.");

        public void UpdateMTAConfig(MatrixTransformAnalysis mta)
        {
            throw new PropertyNotAvailableException("Matrix Transform Analysis config cannot be updated from the report script element.");
        }

        public Transform GetTransform(int uTransformIndex)
        {
            return MatrixTransformAnalysis.GetTransform(uTransformIndex);
        }

        public ClassName GetTransformType(int uTransformIndex)
        {
            return MatrixTransformAnalysis.GetTransformType(uTransformIndex);
        }

        public Transform[] GetTransformsByType(ClassName transformType)
        {
            return MatrixTransformAnalysis.GetTransformsByType(transformType);
        }

        public void SetTransform(int uTransformIndex, Transform transform)
        {
            throw new PropertyNotAvailableException("Matrix Transform Analysis config cannot be updated from the report script element.");
        }

        public string GetSampleValue(SampleInfo info, int matrixIndex, int containerIndex)
        {
            // Evaluates the entry at position matrixIndex in MatricesInfo's enumeration order,
            // with thumb-plot display types; ElementAt throws ArgumentOutOfRangeException when the
            // index is past the end.
            var sampleData = (EvaluatorFacade?.CalculateCellValue(info, containerIndex, ProcessorData.MatricesInfo.ElementAt(matrixIndex), XYDataDisplayType.ThumbPlot, ScanDataDisplayType.ThumbPlot)) as Cell;
            // A missing evaluator, a result that is not a Cell, or a cell whose Reps is null all
            // yield an empty string.
            if (sampleData?.Reps == null)
                return string.Empty;

            // Example: Reps with values 1 and 2 produce "1, 2".
            return string.Join(", ", sampleData.Reps.Select(x => x.Value));
        }

        public string GetMatrixName(string matrixId)
        {
            // An unknown id falls back to the id itself, so a missing matrix still gets a label.
            if (!ProcessorData.MatricesInfo.ContainsKey(matrixId))
                return matrixId;

            return ProcessorData.MatricesInfo[matrixId].Name;
        }
    }
}
