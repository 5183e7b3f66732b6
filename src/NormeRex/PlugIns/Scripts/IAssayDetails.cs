using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using System;
using System.CodeDom;


namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the Assay Details.
    /// </summary>
    public interface IAssayDetails
    {
        /// <summary>
        /// Gets the layout details.
        /// </summary>
        NormeRex.Data.Layout.LayoutDetails.Layout LayoutDetails { get; }

        /// <summary>
        /// Gets the container names.
        /// </summary>
        Containers<double> Containers { get; }

        /// <summary>
        /// Gets the measurements for the Assay.
        /// </summary>
        SupportedMeasurements Measurements{ get; }

        /// <summary>
        /// Gets the Matrix Transform Analysis.
        /// </summary>
        MatrixTransformAnalysis MatrixTransformAnalysis { get; }

        /// <summary>
        /// Gets the expression facade API.
        /// </summary>
        IEvaluatorFacade EvaluatorFacade { get; }

        /// <summary>
        /// Gets a specificed assay transform by the zero-based transform index from the <see cref="MatrixTransformAnalysis">MatrixTransformAnalysis</see>.Transforms order. 
        /// </summary>
        /// <param name="uTransformIndex">Zero based transform index from the MTA transforms list.</param>
        /// <returns>Returns the specified transform as described in the MTA transform index.</returns>
        Transform GetTransform(int uTransformIndex);

        /// <summary>
        /// Gets the type of the transform specified.
        /// </summary>
        /// <param name="uTransformIndex">Index of the transform.</param>
        ClassName GetTransformType(int uTransformIndex);

        /// <summary>
        /// Gets an array of the transform based on its type.
        /// </summary>
        /// <param name="transformType">The type of a transform</param>
        /// <returns>Array of the transform based on its type.</returns>
        Transform[] GetTransformsByType(ClassName transformType);

        /// <summary>
        /// Updates the matrix transform analysisy config from the plugin. This object is entirely read only and is for purpose of reporting only.
        /// </summary>
        /// <param name="mta">The matrix transform analysis.</param>
        void UpdateMTAConfig(MatrixTransformAnalysis mta);

        /// <summary>
        /// Sets a transform based on its index.
        /// </summary>
        /// <param name="uTransformIndex">Index of transform to be set.</param>
        /// <param name="transform">Transform to be set</param>
        void SetTransform(int uTransformIndex, Transform transform);

        /// <summary>
        ///  Gets the sample value with any assay transforms applied.
        /// </summary>
        /// <param name="info">An index grouped sample info sample. Only the contents of the first well of this group are considered.</param>
        /// <param name="matrixIndex">The matrix index.</param>
        /// <param name="containerIndex">The container index where the sample lies on.</param>
        /// <returns>The array of containers index grouped.</returns>
        string GetSampleValue(SampleInfo info, int matrixIndex, int containerIndex);

        /// <summary>
        /// Gets the matrix name if it belongs to the assay and return empty string if not.
        /// </summary>
        /// <param name="matrixId">Matrix id of each matrix. e.g. 4_0 for measurement type 4.</param>
        /// <returns>The name of the specified matrix. Empty string if molecule values don't exist.</returns>
        string GetMatrixName(string matrixId);

        /// <summary>
        /// Gets assay protocol file path.
        /// </summary>
        string AssayProtocolFilePath { get; }
    }
}
