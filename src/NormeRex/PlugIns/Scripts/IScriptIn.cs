using System;
using System.Collections.Generic;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Scripts.Events;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents all required input to a script.
    /// </summary>
    public interface IScriptIn : ITransaction
    {
        /// <summary>
        /// Gets the MAD system version.
        /// </summary>
        Version MADVersion { get; }

        /// <summary>
        /// Gets the AssayDetails API.
        /// </summary>
        IAssayDetails AssayDetails { get; }

        /// <summary>
        /// Gets the Layout API
        /// </summary>
        ILayoutWrapper Layout { get; }

        /// <summary>
        /// Gets an array of containers. Each container represents an Excel sheet and in an LH279 is a Plate.
        /// </summary>
        Containers<double> Containers { get; }

        /// <summary>
        /// Gets a list of available measurements.
        /// </summary>
        SupportedMeasurements Measurements { get; }

        /// <summary>
        /// Gets the list of Matrices raw data.
        /// </summary>
        IMatrixFacade[] Raw { get; }

        /// <summary>
        /// Gets the calculated data (per measurement per SampleInfo)
        /// </summary>
        IMatrixFacade[] Calc { get; }

        /// <summary>
        /// Gets the list of matrix ids.
        /// </summary>
        List<String> MatrixIds { get; }

        /// <summary>
        /// Gets the list of field data Ids
        /// </summary>
        List<String> FieldDataIds { get; }

        /// <summary>
        /// Gets the results field data values. Each metric can have a perContainer, perMatrix, or perSampleInfo value. 
        /// </summary>
        FieldContainers FieldData { get; }

        /// <summary>
        /// Retrieves the matrix index from a given matrix id.
        /// </summary>
        /// <param name="matrixId">The Measurement id</param>
        /// <returns>matrixIndex</returns>
        int MatrixIndexFromMatrixId(string matrixId);

        /// <summary>
        /// Retrieves the matrix index from a given computedFieldDataId.
        /// </summary>
        /// <param name="matrixId">The computed field Data id</param> 
        /// <returns>matrixIndex</returns>
        int MatrixIndexFromFieldId(string matrixId);

        /// <summary>
        /// Gets the name of the matrix specified
        /// </summary>
        /// <param name="matrixId">The matrix id to get the name for. </param>
        /// <returns>The name of the specified matrix. Empty string if molecule values don't exist.</returns>
        string GetMatrixName(string matrixId);

        /// <summary>
        /// Gets the sample value with any assay transforms applied.
        /// </summary>
        /// <param name="sampleInfo">An index grouped sample info sample. Only the contents of the first well of this group are considered.</param>
        /// <param name="containerIndex">The container index where the sample lies on.</param>
        /// <param name="matrixIndex">The matrix index.</param>
        /// <returns>The array of containers index grouped.</returns>
        string GetSampleValue(SampleInfo sampleInfo, int containerIndex, int matrixIndex);

        /// <summary>
        /// Calculate an expression 
        /// </summary>
        /// <param name="expression">The expression string</param>
        /// <param name="uMatrixIndex">Matrix index</param>
        /// <param name="uContainerNum">(Optional) container number</param>
        double Evaluate( string expression, int uMatrixIndex, int? uContainerNum = null);
    }
}
