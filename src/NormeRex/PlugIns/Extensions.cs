/*
 * Shortcut accessors that reach from a generator context through its analysis context to the
 * processor data and the parts stored there. Most of them go through GetProcessorData, and the two
 * flag getters go one step further through GetMeasurements. Two evaluator helpers scope an
 * evaluator to one container and one matrix's background field, then evaluate an expression. One
 * of them throws on an error message and the other returns that message as its result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    public static class GeneratorContextExtensions
    {
        public static IProcessorData GetProcessorData(this IGeneratorContext generatorContext)
        {
            // Every processor-data accessor below starts from this one, so they all read the same
            // analysis context's data.
            return generatorContext.AnalysisContext.ProcessorData;
        }

        public static AnalysisOutputs GetTransformOutputs(this IGeneratorContext generatorContext)
        {
            return generatorContext.AnalysisContext.TransformOutputs;
        }

        public static Containers<double> GetContainers(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().Containers;
        }

        public static FieldContainers GetFieldContainers(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().FieldData;
        }

        public static Data.Layout.LayoutDetails.Layout GetLayout(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().LayoutDetails;
        }

        public static MatrixTransformAnalysis GetConfig(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().MatrixTransformAnalysis;
        }

        public static SupportedMeasurements GetMeasurements(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().Measurements;
        }

        /// <summary>
        /// Reads the flag from the measurements object, so it reflects whatever measurements the
        /// processor data holds at call time.
        /// </summary>
        public static bool GetUsePlexContainers(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetMeasurements().UsePlexContainers;
        }

        public static bool GetIsRack(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetMeasurements().IsRack;
        }

        public static IMatrixCollection GetMatrices(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().MatricesInfo;
        }

        public static IReadOnlyList<int> GetActiveContainerIndices(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().ActiveContainerIndices;
        }

        public static MetaDataData[] GetMetaData(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().MetaData;
        }

        public static string GetReportNotes(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().ReportNotes;
        }

        public static List<string> GetUnknownSampleNames(this IGeneratorContext generatorContext)
        {
            // When the stored list is null, a new empty list comes back on each call, so items
            // added to it are not kept; otherwise the stored list itself is returned.
            return generatorContext.GetProcessorData().UnknownSampleNames ?? new List<string>();
        }

        public static Dictionary<string, string> GetExtensions(this IGeneratorContext generatorContext)
        {
            return generatorContext.GetProcessorData().Extensions;
        }
    }
    public static class EvaluatorFacadeExtensions
    {
        /// <summary>
        /// Scopes the evaluator first to the container and then to the matrix's Background field
        /// before evaluating; any non-empty error message is thrown as a plain Exception carrying
        /// that text.
        /// </summary>
        public static double EvaluateDouble(this IEvaluatorFacade facade, string expression, int zContainerIndex, int zMatrixIndex)
        {
            var errorMessage = facade.GetEvaluator()
                .ForContainer(zContainerIndex)
                .ForMatrix(zMatrixIndex, MatrixFieldType.Background)
                .Evaluate(expression, out double value);

            if (!String.IsNullOrEmpty(errorMessage))
            {
                throw new Exception(errorMessage);
            }

            return value;
        }

        /// <summary>
        /// Runs the same evaluation, but a non-empty error message is returned in place of the
        /// number, so callers get text either way and can't tell the two apart by type.
        /// </summary>
        public static string EvaluateString(this IEvaluatorFacade facade, string expression, int zContainerIndex, int zMatrixIndex)
        {
            var errorMessage = facade.GetEvaluator()
                .ForContainer(zContainerIndex)
                .ForMatrix(zMatrixIndex, MatrixFieldType.Background)
                .Evaluate(expression, out double value);

            if (!String.IsNullOrEmpty(errorMessage))
            {
                return errorMessage;
            }

            // Uses the current culture, so 1.5 shows as "1,5" under a culture whose decimal
            // separator is a comma.
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
