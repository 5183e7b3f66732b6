/*
 * Produces the equation entry of a curve-fit report. GenerateReportContents yields at most one
 * EquationContent, and only when the injected transform data records a used fit method and the
 * item's name maps to an equation type. That entry carries the item's Id, the fitted result and
 * the fit method; in every other case the sequence is empty.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using NormeRex.Analysis.Core.ReportContents;

namespace Charting
{
    internal class EquationReportContentProvider : IReportContentGenerator
    {
        private readonly ITransformData transformData;

        public EquationReportContentProvider(ITransformData transformData)
        {
            this.transformData = transformData ?? throw new ArgumentNullException(nameof(transformData));
        }

        private ITransformData TransformData => this.transformData;

        /// <summary>
        /// An iterator, so the checks below run only when the caller enumerates the result, not at
        /// call time.
        /// </summary>
        public IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase logger, TransformContentItem transformContentItem)
        {
            // Guards the .Value read below, which would throw if no fit method was recorded.
            if (TransformData.TransformCurveFit.FitInfo.UsedFitMethod.HasValue)
            {
                EquationType equationType = ConvertToCurveQuationType(transformContentItem);
                if (equationType != EquationType.None)
                {
                    EquationContent curveQuationContent = new EquationContent(
                        transformContentItem.Id,
                        TransformData.TransformCurveFit.FittedResult,
                        equationType,
                        TransformData.TransformCurveFit.FitInfo.UsedFitMethod.Value);
                    yield return curveQuationContent;
                }
            }
        }

        private EquationType ConvertToCurveQuationType(TransformContentItem transformContentItem)
        {
            // Exact, case-sensitive match on the item name; any other name, such as a lower-case
            // variant, maps to None and yields nothing.
            switch (transformContentItem.Name)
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
