using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a common contract for processor data.
    /// </summary>
    public interface IProcessorData
    {
        /// <summary>
        /// Gets assay run's original definition.
        /// </summary>
        assay Assay { get; }

        /// <summary>
        /// Gets RunDetails.
        /// </summary>
        AssayRunDetails AssayRunDetails { get; }

        /// <summary>
        /// Gets matrices data, which are present in the processor collection.
        /// </summary>
        SupportedMeasurements Measurements { get; }

        /// <summary>
        /// Gets flagged samples list.
        /// </summary>
        List<DataPointReference> FlaggedDataPoints { get; }

        /// <summary>
        /// Gets layout details.
        /// </summary>
        Data.Layout.LayoutDetails.Layout LayoutDetails { get; }

        /// <summary>
        /// Gets matrix info and lists into analysis option node.
        /// </summary>
        MatrixTransformAnalysis MatrixTransformAnalysis { get; }

        /// <summary>
        /// Gets matrix data.
        /// </summary>
        Containers<double> Containers { get; }

        /// <summary>
        /// Gets field data.
        /// </summary>
        FieldContainers FieldData { get; }

        /// <summary>
        /// Gets extensions, related to the current query.
        /// </summary>
        Dictionary<string, string> Extensions { get; }

        /// <summary>
        /// Gets analysis options.
        /// </summary>
        AssayRunDetailsAssayUserDataAnalysisOptions AnalysisOptions { get; }

        /// <summary>
        /// Gets container metadata.
        /// </summary>
        MetaDataData[] MetaData { get; }

        /// <summary>
        /// Gets container certification metadata.
        /// </summary>
        MetaDataData[] CertificationMetaData { get; }

        /// <summary>
        /// Gets container entry IDs.
        /// </summary>
        AssayRunDetailsAssayUserDataContainer[] ContainerIDsNames { get; }

        /// <summary>
        /// Gets unknown samples.
        /// </summary>
        List<string> UnknownSampleNames { get; }

        /// <summary>
        /// Gets report notes.
        /// </summary>
        string ReportNotes { get; }

        /// <summary>
        /// Gets matrices.
        /// </summary>
        IMatrixCollection MatricesInfo { get; }

        /// <summary>
        /// Gets plate scalar properties.
        /// A scalar property is a value that applies to the entire plate (e.g. QC values).
        /// </summary>
        Dictionary<string, double> ScalarProperties { get; }

        /// <summary>
        /// Gets plate vector properties.
        /// A vector property is a value that has a distinct value for each replicate index or cycle (e.g. Real Time instrument data).
        /// </summary>
        IReadOnlyDictionary<string, IEnumerable<double>> VectorProperties { get; }

        /// <summary>
        /// Gets active container indices.
        /// </summary>
        IReadOnlyList<int> ActiveContainerIndices { get; }

        /// <summary>
        /// Gets matrix data.
        /// </summary>
        /// <param name="matrixId">Matrix ID (e.g. RAW, XDATA, etc.).</param>
        /// <param name="zContainerIndex">Z container index.</param>
        /// <returns>Matrix.</returns>
        IMatrix<double> GetMatrix(string matrixId, int zContainerIndex);

        /// <summary>
        /// Gets matrix data.
        /// </summary>
        /// <param name="matrix">Matrix.</param>
        /// <param name="zContainerIndex">Z container index.</param>
        /// <returns>Matrix data.</returns>
        IMatrix<double> GetMatrix(IMatrixFacade matrix, int zContainerIndex);

        /// <summary>
        /// Custom flag labels, as they were defined on reagent screen.
        /// </summary>
        CustomFlagLabels CustomFlagLabels { get; }
    }
}
