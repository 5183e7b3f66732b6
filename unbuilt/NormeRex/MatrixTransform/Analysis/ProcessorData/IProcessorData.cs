using System.Collections.Generic;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.ProcessorData
{
    /// <summary>
    /// Interface for Processing Data
    /// </summary>
    public interface IProcessorData
    {
        #region Properties

        /// <summary>
        /// Gets whether IsValid Processing data
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets AnalysisLogger
        /// </summary>
        IAnalysisLogger Logger { get; }

        /// <summary>
        /// Gets MatrixAnalysisTransform file path
        /// </summary>
        string MatrixAnalysisTransformFilePath { get; }

        /// <summary>
        /// Gets RunDetails file path
        /// </summary>
        string RunDetailsFilePath { get; }

        /// <summary>
        /// Gets ProtocolAssay file path
        /// </summary>
        string ProtocolAssayXmlFilePath { get; }

        /// <summary>
        /// Gets Layout
        /// </summary>
        Layout LayoutDetails { get; }

        /// <summary>
        /// Gets MatrixTransformAnalysis
        /// </summary>
        MatrixTransformAnalysis MatrixTransformAnalysis { get; }

        /// <summary>
        /// Gets the Containers data
        /// </summary>
        Containers<double> Containers { get; }

        /// <summary>
        /// Gets FieldContainers
        /// </summary>
        FieldContainers FieldData { get; set; }

        /// <summary>
        /// Gets the system defined variables. These variables can be referenced via Expression tags.
        /// </summary>
        Dictionary<string, double> EvaluationContextProperties { get; }

        /// <summary>
        /// Gets Measurements
        /// </summary>
        SupportedMeasurements Measurements { get; }

        /// <summary>
        /// Gets flagged DataPoint references
        /// </summary>
        List<DataPointReference> FlaggedDataPoints { get; }

        /// <summary>
        /// Gets unknown sample name
        /// </summary>
        List<string> UnknownSampleNames { get; }

        /// <summary>
        /// Gets report notes
        /// </summary>
        string ReportNotes { get; }

        /// <summary>
        /// Gets meta data
        /// </summary>
        AssayRunDetailsAssayUserDataRawDataData[] MetaData { get; }

        /// <summary>
        /// Gets the container IDs names xml file
        /// </summary>        
        AssayRunDetailsAssayUserDataContainer[] ContainerIDsNames { get; }

        /// <summary>
        /// Gets the matrix detail xml file content, including matrix set and matrix definition.
        /// </summary>
        Dictionary<string, MatrixInfo> MatricesInfo { get; }

        #endregion Properties
        /// <summary>
        /// Prepares the processor data; IsValid reports whether the data can be used for
        /// processing.
        /// </summary>
        void Init();
    }
}
