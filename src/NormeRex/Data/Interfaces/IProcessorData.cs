/*
 * Gathers each input a transform calculation reads: file paths, measurements, layout, the analysis
 * configuration, containers, field data, run options, metadata and named scalar and vector
 * properties. Every member is a getter, so changes go through the objects returned or through a
 * new instance.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using System.Collections.Generic;

namespace NormeRex.Data.Interfaces {
    /// <summary>
    /// Provides the information required to calculate results of transforms
    /// </summary>
    /// <remarks>
    /// Comparable to a recipe or ingredient list
    /// </remarks>
    public interface IProcessorData {
        bool ExecuteInIsolation { get; }
        IAnalysisLogger Logger { get; }
        string MatrixTransformAnalysisFilePath { get; }
        string RunDetailsFilePath { get; }
        string AssayFilePath { get; }
        SupportedMeasurements Measurements { get; }
        List<DataPointReference> FlaggedDataPoints { get; }
        Layout.LayoutDetails.Layout LayoutDetails { get; }
        MatrixTransformAnalysis MatrixTransformAnalysis { get; }
        Containers<double> Containers { get; }
        FieldContainers FieldData { get; }
        Dictionary<string, string> Extensions { get; }
        AssayRunDetailsAssayUserDataAnalysisOptions AnalysisOptions { get; }
        MetaDataData[] MetaData { get; }
        MetaDataData[] CertificationMetaData { get; }
        AssayRunDetailsAssayUserDataContainer[] ContainerIDsNames { get; }
        List<string> UnknownSampleNames { get; }
        string ReportNotes { get; }
        /// <summary>
        /// Matrix info, scalar and vector properties are all looked up by string key.
        /// </summary>
        Dictionary<string, MatrixInfo> MatricesInfo { get; }
        Dictionary<string, double> ScalarProperties { get; }
        Dictionary<string, IEnumerable<double>> VectorProperties { get; }

        /// <summary>
        /// Returns the interface type, so a clone can stand wherever the original is used.
        /// </summary>
        IProcessorData DeepClone();
    }
}
