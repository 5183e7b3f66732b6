/*
 * Produces at most one equation item for a report. When the transform's curve fit has a used fit
 * method and the content item's name maps to an equation type, it yields an EquationContent built
 * from the fitted result, that type and the fit method; otherwise it yields nothing.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators
{
    internal class EquationGenerator : IReportContentGenerator
    {
        private ITransformData TransformData { get; }

        public EquationGenerator(ITransformData transformData)
        {
            TransformData = transformData ?? throw new ArgumentNullException(nameof(transformData));
        }

        public IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {
            // No fit method was used, so there is no equation to show and the sequence ends empty.
            if (TransformData.TransformCurveFit.FitInfo.UsedFitMethod == null) yield break;

            var equationType = GetEquationType(contentItem);
            if (equationType == EquationType.None) yield break;

            var result = new EquationContent(
                contentItem.Id,
                TransformData.TransformCurveFit.FittedResult,
                equationType,
                TransformData.TransformCurveFit.FitInfo.UsedFitMethod.Value);

            yield return result;
        }

        /// <summary>
        /// Matches the content item name exactly and case-sensitively; any other name gives None,
        /// which makes Generate yield nothing.
        /// </summary>
        private EquationType GetEquationType(TransformContentItem contentItem)
        {
            switch (contentItem.Name)
            {
                case "FitEquation":
                    return EquationType.FitEquation;

                case "FitEquationWithValues":
                    return EquationType.FitEquationWithValues;

                case "FitEquationInverse":
                    return EquationType.FitEquationInverse;

                case "FitEquationInverseWithValues":
                    return EquationType.FitEquationInverseWithValues;

                default:
                    return EquationType.None;
            }
        }
    }
}
