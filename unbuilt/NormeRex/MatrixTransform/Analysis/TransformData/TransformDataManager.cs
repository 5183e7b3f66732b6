/*
 * Builds the transform data for one index by joining, in a fixed order, the results of three
 * builders: calibration curve fits, then dose-response curves, then general curve data.
 */
using System;
using System.Collections.Generic;
using NormeRex.Analysis.Expressions;
using NormeRex.CurveFits;
using NormeRex.Data;
using NormeRex.Data.Interpolation;
using NormeRex.Data.Utils;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.CurveFitters;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.MatrixTransform.Analysis.ReportContents.Utils;
using NormeRex.MatrixTransform.Analysis.StatisticCalculators;
using NormeRex.MatrixTransform.Inputs;
using NormeRex.MatrixTransform.Outputs;
using NormeRex.MatrixTransform.Outputs.OutputContents;
using NormeRex.MatrixTransform.Outputs.OutputDataGenerators;
using NormeRex.MatrixTransform.Outputs.OutputSetGenerators;

namespace NormeRex.MatrixTransform.Analysis.TransformData
{
    public class TransformDataManager
    {
        /// <summary>
        /// All three builders get the same analysisData and tIndex. Only the general curve builder
        /// also gets transformOutputData and reportGenerator.
        /// </summary>
        public static List<ITransformData> GetTransformData(IProcessorData analysisData, TransformOutputData transformOutputData, Func<IEnumerable<IReportContent>, Report> reportGenerator, int tIndex)
        {
            var transformData = new List<ITransformData>();

            // The order of these AddRange calls sets the order of entries in the returned list. If
            // any builder returns null, AddRange throws ArgumentNullException.
            transformData.AddRange(StandardCurveFitData.PrepareCalibrationDataAndCurveFit(analysisData, tIndex));
            transformData.AddRange(DoseResponseCurvesData.CreateDoseData(analysisData, tIndex));
            transformData.AddRange(GeneralCurveFitData.CreateGeneralCurveData(analysisData, transformOutputData, reportGenerator, tIndex));

            // Each call builds a new list. It is empty when all three builders return empty
            // sequences.
            return transformData;
        }
    }
}
