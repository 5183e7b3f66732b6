/*
 * Fits a curve to the usable points of each position and feeds the fitted values into the output
 * matrix, the chart series and the report. ApplyReduction drives each position: it filters the
 * points, has GetFit build the fit through Fit and run it, and flags the output row when fitting
 * fails. On success, EvaluateY computes a fitted Y for each input X; these values go to the
 * matrix, to the curves added by AddedCurvesIntoReport and, with the equation content, to the text
 * report. Subclasses choose FitMethod and UsesEndpointFlags and may override StoreFitResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;
using System.Collections;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.Transforms;
using static NormeRex.CurveFits.Data.CurveFitData;
using static NormeRex.CurveFits.Data.LogTransform;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    internal abstract class PositionFitTransform<T> : XYPositionTransformBase2<T>
         where T : XYRangedBase
    {

        /// <summary>
        /// Selects the fit implementation through its qualified name, and also supplies the log
        /// text, the display labels and the equation type.
        /// </summary>
        protected abstract FitMethod FitMethod { get; }

        /// <summary>
        /// When true, the output matrix is endpoint-flagged, fitted values are not written per
        /// point, and the output curve is drawn as markers instead of a flaggable series.
        /// </summary>
        protected abstract bool UsesEndpointFlags { get; }

        protected PositionFitTransform(Transform transform, ITransformContext tansContext)
           : base(transform, tansContext)
        {

        }

        protected override IMatrix<double> CreateOutputMatrix(IMatrix<double> inputMatrix)
        {
            if (!UsesEndpointFlags)
            {
                return base.CreateOutputMatrix(inputMatrix);
            }

            var matrix = GetOutputMatrixFactory().CreateEndpointFlagged<IMatrix<double>>(inputMatrix);

            return matrix;
        }

        protected override void ApplyReduction(IMatrix<double> outputMatrix, int i, IReadOnlyList<XYDataPoint> xys)
        {
            // Only points that are both used and unflagged feed the fit; the unused points are
            // charted separately further down.
            var datapoints = xys.Where(item => item.IsUsed && !item.IsFlagged).ToArray();

            var fit = GetFit(datapoints);

            if (fit == null)
            {
                // A null fit covers both a thrown exception and an unsuccessful result; flagging
                // row i and returning skips the charts and the report for this position.
                outputMatrix[i].IsFlagged = true;
                return;
            }

            var ysList = new List<XYDataPoint>();
            // EvaluateY is lazy and skips points whose Y cannot be computed, so ysList can be
            // shorter than datapoints.
            foreach (var item in EvaluateY(datapoints, fit))
            {
                if (!UsesEndpointFlags)
                {
                    // The point's Index is reduced by one to get its slot in row i: Index 3 writes
                    // slot 2.
                    outputMatrix.UpdatePointInKineticPosition(i, item.Index - 1, item.X, item.Y, false);
                }

                ysList.Add(item);

            }

            var log = CurrentLog.Write("Position calculated");

            // The base implementation does nothing, so the fitted result is stored only when a
            // subclass overrides this.
            StoreFitResult(outputMatrix, i, fit.FittedResult);

            var positionId = LayoutDetails.GetPositionId(i);
            // Curves are charted only when at least one fitted Y was evaluated.
            if (ysList.Count > 0)
            {
                var unusedItems = xys.Where(item => !item.IsUsed).ToList();

                var usedItems = xys.Where(item => item.IsUsed).ToArray();


                AddedCurvesIntoReport(usedItems, ysList, unusedItems, positionId, i);
            }
            // EnumerateFit also produces coefficient and goodness tables, but only EquationContent
            // items pass this filter.
            var contents = EnumerateFit(fit).Where(x => x is EquationContent).ToList();
            if (!contents.Any())
            {
                return;
            }

            var report = ConvertToReport(CurrentLog, contents);

            if (report == null || report.Items.Length == 0)
            {
                return;
            }

            AddTextContent(positionId, report);
        }

        private ITransformCurveFit GetFit(IReadOnlyList<XYDataPoint> datapoints)
        {
            var log = CurrentLog.Write($"{FitMethod} fitting");
            // An unset XMin or XMax is logged as "NoValue".
            var logChild = log.Write($"{FitMethod} fits to {datapoints.Count} points (in range x >= {XMin?.ToString() ?? "NoValue"} and x <= {XMax?.ToString() ?? "NoValue"})");

            var fit = Fit(datapoints);

            // Fit arguments use LogType.None, so the detailed logging comes from the messages here
            // and from LogFitData.
            try
            {
                fit.Fit(LogType.None, LogType.None);
            }
            catch (Exception ex)
            {
                // The exception message is logged as an error under the fitting entry, and null
                // tells the caller to flag the row.
                var child = log.Write(ex.Message, CalculationLogLevel.Error);
                return null;
            }

            if (fit.FittedResult.IsSuccess)
            {
                var child = log.Write($"{FitMethod} fitted successfully");
                CurveFitHelper.LogFitData(log, fit.FittedResult);
            }
            else
            {
                var child = log.Write(fit.FittedResult.ErrorMessage, CalculationLogLevel.Error);
                return null;
            }

            return fit;
        }

        private IEnumerable<XYDataPoint> EvaluateY(IReadOnlyList<XYDataPoint> datapoints, ITransformCurveFit fit)
        {
            foreach (var x in datapoints)
            {
                var y = fit.CalculateY(x.X);
                if (y.Success)
                {
                    // Keeps the input's index, X and flags and replaces only Y with the fitted
                    // value.
                    yield return new XYDataPoint(x.Index, x.X, y.Result, x.IsUsed, x.IsFlagged);
                }
                else
                {
                    // A failed evaluation is logged rather than thrown, so the remaining points
                    // are still evaluated.
                    CurrentLog.Write($"Cannot calculate Y from X={x.X}: {y.ErrorMessage}", CalculationLogLevel.Error);
                }
            }
        }

        protected virtual void StoreFitResult(IMatrix<double> outputMatrix, int i, TransformCurveFitResult fittedResult)
        {

        }

        private ITransformCurveFit Fit(IReadOnlyList<XYDataPoint> datapoints)
        {
            var fitBaseQualifiedName = FitHelper.GetFitBaseQualifiedName(FitMethod);

            // The point projection is lazy and is handed to CurveFitData unevaluated.
            var data = datapoints.Select(a => new CurveFitDataPoint(a.X, a.Y));
            var curveFitDataContext = new CurveFitData(data);
            return TransformContext.TransformCurveFitFactory.Create(curveFitDataContext, fitBaseQualifiedName, null);
        }

        private IReportContent ReportEquationContent(TransformCurveFitResult fittedResult, string id)
        {
            return new EquationContent(id, fittedResult, EquationType.FitEquationWithValues, FitMethod);
        }


        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var s in base.EnumerateTransformSettings())
            {
                yield return s;
            }
            // Appended after the base settings, so it always comes last.
            yield return $"Fit Method: {FitHelper.GetFitMethodStringForDisplaying(FitMethod)}";
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return BuildAnalysisControl(id, "Fit", "Position", true);
        }

        private void AddedCurvesIntoReport(IReadOnlyList<XYDataPoint> usedItems, IReadOnlyList<XYDataPoint> ysList, IReadOnlyList<XYDataPoint> unusedItems, string positionId, int position)
        {
            // Input and unused points use the input matrix's Z index, and the output series uses
            // the output matrix's Z index.
            AddFlaggableSeries(usedItems, positionId, PointType.Input, position, InputMatrix.ZIndex);
            AddAnnotation(usedItems.FirstOrDefault(), positionId, "Input", PointType.Input);

            if (UsesEndpointFlags)
            {
                AddMarkerSeries(ysList, positionId, PointType.Output, position);
            }
            else
            {
                AddFlaggableSeries(ysList, positionId, PointType.Output, position, OutputMatrix.ZIndex);
            }

            AddAnnotation(ysList.FirstOrDefault(), positionId, FitHelper.GetFitMethodStringForDisplaying(FitMethod), PointType.Output);

            AddFlaggableSeries(unusedItems, positionId, PointType.Unused, position, InputMatrix.ZIndex);
            AddAnnotation(unusedItems.FirstOrDefault(), positionId, XYReductionTransform<T>.excludedLabel, PointType.Unused);

            // The boolean marks XMin as the lower extreme and XMax as the upper one.
            AddExtremeSeries(positionId, XMin, position, true);
            AddExtremeSeries(positionId, XMax, position, false);
        }

        private IEnumerable<IReportContent> EnumerateFit(ITransformCurveFit fit)
        {
            // The content ids are fixed strings, so each position reports under the same ids.
            yield return ReportEquationContent(fit.FittedResult, "FitEquationWithValues1");

            var Coeff = new TransformContentItem { Id = "CoefficientTable1" };
            var c = new CoefficientTable(fit);
            foreach (IReportContent item in c.GenerateReportContents(CurrentLog, Coeff))
            {
                yield return item;
            }

            var Goodness = new TransformContentItem { Id = "GoodnessTable1" };
            var g = new GoodnessMeasureTable(fit);
            foreach (IReportContent content in g.GenerateReportContents(CurrentLog, Goodness))
            {
                yield return content;
            }
        }
    }
}
