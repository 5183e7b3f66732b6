/*
 * Gives scripts the assay's layout, containers, measurements and analysis configuration, and reads
 * or replaces transforms by an int index or by class.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Interfaces;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Roslyn {
    public interface IAssayDetails {
        Layout.LayoutDetails.Layout LayoutDetails { get; }
        Containers<double> Containers { get; }
        SupportedMeasurements Measurements { get; }
        MatrixTransformAnalysis MatrixTransformAnalysis { get; }
        /// <summary>
        /// Settable, so the evaluator can be swapped.
        /// </summary>
        IEvaluatorFacade EvaluatorFacade { get; set; }
        string AssayProtocolFilePath { get; }
        void UpdateMTAConfig(MatrixTransformAnalysis mta);
        Transform GetTransform(int uTransformIndex);
        ClassName GetTransformType(int uTransformIndex);
        Transform[] GetTransformsByType(ClassName transformType);
        void SetTransform(int uTransformIndex, Transform transform);
        /// <summary>
        /// Matrix index comes before container index here, the reverse of IReportIn.GetSampleValue.
        /// </summary>
        string GetSampleValue(SampleInfo info, int matrixIndex, int containerIndex);
        string GetMatrixName(string matrixId);
    }
}
