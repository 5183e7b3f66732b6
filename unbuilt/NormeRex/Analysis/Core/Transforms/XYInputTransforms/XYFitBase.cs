/*
 * Fits a curve separately for each z position to the XY points that are used and not flagged. The
 * fitted Y values are either written back into the output matrix or, for a reduction, only the fit
 * result is passed on to AddResultBasedOnFit. CalculatePosition drives each position: it filters
 * the points, builds and runs the fit, computes fitted points, charts input, fit and unused
 * points, and attaches equation, coefficient and goodness content as the position description.
 * Subclasses supply FitMethod and IsReduction and may override AddResultBasedOnFit. A failed fit
 * flags the position and skips everything after it.
 */
namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    using System.Collections.Generic;
    using System.Linq;

    using NormeRex.Analysis.Core.ReportContents;
    using NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables;
    using NormeRex.Analysis.Transforms;
    using NormeRex.CurveFits.Data;
    using static NormeRex.CurveFits.Data.LogTransform;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Fitting;

    internal abstract class XYFitBase<T> : XYInputRangedPerPositionBase<T> where T : XYRangedBase
    {
        protected XYFitBase(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        /// <summary>
        /// Picks the fit by qualified name in CreateCurveFit and labels log lines, the settings
        /// list, chart annotations and the equation content.
        /// </summary>
        protected abstract FitMethod FitMethod { get; }

        /// <summary>
        /// When true, the output is built endpoint-flagged, fitted Y values are not written per
        /// point, and the fit is charted as a line rather than as an output-matrix series.
        /// </summary>
        protected abstract bool IsReduction { get; }

        protected override IMatrix<double> GetEmptyMatrix(IMatrix<double> input)
        {
            // ReduceByFit returns single value.
            if (!this.IsReduction)
            {
                return base.GetEmptyMatrix(input);
            }

            // A reduction's output comes from CreateEndpointFlagged over the input instead of the
            // base shape, because it holds one value rather than a copy of every point.
            var matrix = this.GetOutputMatrixFactory().CreateEndpointFlagged<IMatrix<double>>(input);
            return matrix;
        }

        protected override void CalculatePosition(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAll)
        {
            // Only points that are both used (inside the X range) and unflagged enter the fit;
            // dataPointsAll is kept whole so unused points can still be charted below.
            var usedData = dataPointsAll.Where(point => point.IsUsed && !point.IsFlagged).ToArray();

            var transformCurveFit = this.EvaluateFitForPosition(usedData);

            // Null covers both a thrown exception and an unsuccessful fit result; the position is
            // flagged and gets no result, chart or description.
            if (transformCurveFit == null)
            {
                output[zPositionIndex].IsFlagged = true;
                return;
            }

            var fitPoints = new List<XYDataPoint>();
            foreach (var calculatedPoint in this.CalculatePointsByFit(usedData, transformCurveFit))
            {
                if (!this.IsReduction)
                {
                    // The point's Index is passed less one, so a point with Index 3 updates
                    // kinetic slot 2 of this position.
                    output.UpdatePointInKineticPosition(zPositionIndex, calculatedPoint.Index - 1, calculatedPoint.X, calculatedPoint.Y);
                }

                // Only points whose Y could be computed reach fitPoints; failures are logged and
                // skipped, so fitPoints may be shorter than usedData or empty.
                fitPoints.Add(calculatedPoint);
            }

            this.CurrentLog.Write("Position calculated");
            // Runs whenever the fit succeeded, even if no point could be evaluated.
            this.AddResultBasedOnFit(output, zPositionIndex, transformCurveFit.FittedResult);

            var position = this.LayoutDetails.GetPositionId(zPositionIndex);

            if (fitPoints.Count > 0)
            {
                var unusedData = dataPointsAll.Where(point => !point.IsUsed).ToList();
                // Unlike usedData, this includes flagged points that are used, so the chart's
                // input series shows them too.
                var data = dataPointsAll.Where(point => point.IsUsed).ToArray();
                this.AddDataToAnalysisControl(data, fitPoints, unusedData, position, zPositionIndex);
            }

            var reportContent = this.GetReportContentForDescription(transformCurveFit)
                .Where(x => x != null).ToList();

            // Null items from the generators are dropped first; with nothing left the position
            // gets no description.
            if (!reportContent.Any())
            {
                return;
            }

            var report = this.ConvertToReport(this.CurrentLog, reportContent);

            // A converted report with no items is not attached.
            if (report != null && report.Items.Length != 0)
            {
                this.AddDescription(position, report);
            }
        }

        private ITransformCurveFit EvaluateFitForPosition(IReadOnlyList<XYDataPoint> usedData)
        {
            var calculationLog = this.CurrentLog.Write($"{this.FitMethod} fitting");
            // A missing XMin or XMax is logged as "NoValue", meaning that side of the range is
            // open.
            calculationLog.Write(
                $"{this.FitMethod} fits to {usedData.Count} points (in range x >= {this.XMin?.ToString() ?? "NoValue"} and " +
                $"x <= {this.XMax?.ToString() ?? "NoValue"})");

            var transformCurveFit = this.CreateCurveFit(usedData);

            try
            {
                // LogType.None for both axes fits the raw X and Y values without a log transform.
                transformCurveFit.Fit(LogType.None, LogType.None);
            }
            catch (System.Exception ex)
            {
                // The exception is recorded in the position's log rather than propagated, so other
                // positions still get calculated.
                calculationLog.Write(ex.Message, CalculationLogLevel.Error);
                return null;
            }

            if (transformCurveFit.FittedResult.IsSuccess)
            {
                calculationLog.Write($"{this.FitMethod} fitted successfully");
                CurveFitHelper.LogFitData(calculationLog, transformCurveFit.FittedResult);
            }
            else
            {
                calculationLog.Write(transformCurveFit.FittedResult.ErrorMessage, CalculationLogLevel.Error);
                return null;
            }

            return transformCurveFit;
        }

        /// <summary>
        /// Evaluated lazily; Y errors are therefore logged while CalculatePosition enumerates it,
        /// in point order.
        /// </summary>
        private IEnumerable<XYDataPoint> CalculatePointsByFit(IReadOnlyList<XYDataPoint> dataUsed, ITransformCurveFit transformCurveFit)
        {
            foreach (var xyDataPoint in dataUsed)
            {
                var calculatedY = transformCurveFit.CalculateY(xyDataPoint.X);
                if (calculatedY.Success)
                {
                    var newPoint = new XYDataPoint(xyDataPoint.Index, xyDataPoint.X, calculatedY.Result, xyDataPoint.IsUsed, xyDataPoint.IsFlagged);
                    yield return newPoint;
                }
                else
                {
                    this.CurrentLog.Write($"Cannot calculate Y from X={xyDataPoint.X}: {calculatedY.ErrorMessage}", CalculationLogLevel.Error);
                }
            }
        }

        /// <summary>
        /// Hook that receives the successful fit result; the base does nothing, so without an
        /// override a reduction leaves no value from the fit in the output.
        /// </summary>
        protected virtual void AddResultBasedOnFit(IMatrix<double> output, int zPositionIndex, TransformCurveFitResult fitResult)
        {
        }

        private ITransformCurveFit CreateCurveFit(IReadOnlyList<XYDataPoint> dataPoints)
        {
            var fitQualifiedName = FitHelper.GetFitBaseQualifiedName(this.FitMethod);
            var curveFitData = new CurveFitData(dataPoints.Select(point => new CurveFitData.CurveFitDataPoint(point.X, point.Y)));
            // Only X and Y are copied into CurveFitData; the flags have already been used to
            // select the points.
            var transformCurveFit = this.TransformContext.TransformCurveFitFactory.Create(curveFitData, fitQualifiedName, null, null);

            return transformCurveFit;
        }

        /// <summary>
        /// Content comes out in a fixed order: equation first, then the coefficient table, then the
        /// goodness table, each keyed by its own id.
        /// </summary>
        private IEnumerable<IReportContent> GetReportContentForDescription(ITransformCurveFit curveFit)
        {
            yield return this.GetEquationContentForDescription(curveFit.FittedResult, "FitEquationWithValues1");

            var contentItem1 = new TransformContentItem { Id = "CoefficientTable1" };
            var generator1 = new CoefficientsFitTableContentGenerator(curveFit);
            foreach (var content in generator1.Generate(this.CurrentLog, contentItem1))
            {
                yield return content;
            }

            var contentItem2 = new TransformContentItem { Id = "GoodnessTable1" };
            var generator2 = new GoodnessFitTableContentGenerator(curveFit);
            foreach (var content in generator2.Generate(this.CurrentLog, contentItem2))
            {
                yield return content;
            }
        }

        private IReportContent GetEquationContentForDescription(TransformCurveFitResult fitResult, string id)
        {
            return new EquationContent(id, fitResult, EquationType.FitEquationWithValues, this.FitMethod);
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }

            // Appended after the base settings so the fit method shows last.
            yield return $"Fit Method: {this.FitMethod.GetFitMethodStringForDisplaying()}";
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return this.GetAnalysisControl(id, "Fit", "Position", true);
        }

        private void AddDataToAnalysisControl(
                IReadOnlyList<XYDataPoint> data,
                IReadOnlyList<XYDataPoint> fitPoints,
                IReadOnlyList<XYDataPoint> dataNotUsed,
                string position,
                int zSeriesNum)
        {
            this.AddSeriesForPosition(data, position, PointType.Regular, zSeriesNum, this.InputMatrix.ZIndex);
            this.AddAnnotation(data.FirstOrDefault(), position, "Input", PointType.Regular);

            // A reduction's output has no per-point series to attach the fit to, so it is drawn as
            // a standalone line.
            if (this.IsReduction)
            {
                this.AddLine(fitPoints, position, PointType.Line, zSeriesNum);
            }
            else
            {
                this.AddSeriesForPosition(fitPoints, position, PointType.Line, zSeriesNum, this.OutputMatrix.ZIndex);
            }

            this.AddAnnotation(fitPoints.FirstOrDefault(), position, this.FitMethod.GetFitMethodStringForDisplaying(), PointType.Line);

            this.AddSeriesForPosition(dataNotUsed, position, PointType.UnusedPoint, zSeriesNum, this.InputMatrix.ZIndex);
            this.AddAnnotation(dataNotUsed.FirstOrDefault(), position, UnusedSeriesAnnotationName, PointType.UnusedPoint);

            // Two movable axes mark the range limits: true marks the XMin axis, false the XMax
            // axis.
            this.AddXMovableAxis(position, this.XMin, zSeriesNum, true);
            this.AddXMovableAxis(position, this.XMax, zSeriesNum, false);
        }
    }
}
