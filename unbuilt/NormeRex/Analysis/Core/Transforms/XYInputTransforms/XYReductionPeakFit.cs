/*
 * Fits a curve to each position's used points, samples it across an X range to find its highest or
 * lowest Y, and reduces the position to that point's X or Y. ValidateTransformSettings parses the
 * sampling step and resolves the peak kind and result choice into properties that the calculation
 * later reads. CalculatePosition runs TryCalculateFit and then GetPeakPoint, which calls CalcPoint
 * at each sampled X and keeps the running extreme through ref arguments while it builds the
 * plotted fit series. A failed fit makes the position yield null and adds no plots for it.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using NormeRex.CurveFits.Data;
using static NormeRex.CurveFits.Data.LogTransform;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYReductionPeakFit : XYReductionBase<TransformSettingsXYReductionPeakFit>
    {
        private double InterpolationIncrement { get; set; }
        private ReductionPeaks ReductionPeaks { get; set; }
        private TransformSettingsXYReductionPeakFitResult ReductionPeakResult { get; set; }

        public XYReductionPeakFit(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        protected override double? CalculatePosition(DataPoints dataPoints, string position)
        {
            var seriesNum = GetPositionById(position);

            ITransformCurveFit transformCurveFit;
            if (!TryCalculateFit(dataPoints, out transformCurveFit))
            {
                return null;
            }

            var peakPoint = GetPeakPoint(dataPoints, position, transformCurveFit, seriesNum);
            var result = GetReductionPeak(peakPoint);

            CurrentLog.Write($"Peak Point ({ReductionPeaks}) found at ({peakPoint.X}, {peakPoint.Y}) result = {result}", CalculationLogLevel.NoError);
            AddDataToAnalysisControl(dataPoints, position, seriesNum, peakPoint, result);

            return result;
        }

        /// <summary>
        /// The fit uses no log transform on either axis. A thrown exception and an unsuccessful
        /// fitted result are both logged and turned into false.
        /// </summary>
        private bool TryCalculateFit(DataPoints dataPoints, out ITransformCurveFit transformCurveFit)
        {
            transformCurveFit = CreateCurveFit(dataPoints.UsedPoints);

            try
            {
                transformCurveFit.Fit(LogType.None, LogType.None);
            }
            catch (Exception exception)
            {
                CurrentLog.Write(exception.Message, CalculationLogLevel.ExceptionError);
                return false;
            }

            if (transformCurveFit.FittedResult.IsSuccess)
            {
                CurrentLog.Write("Fit is successful", CalculationLogLevel.NoError);
                CurveFitHelper.LogFitData(CurrentLog, transformCurveFit.FittedResult);
            }
            else
            {
                CurrentLog.Write(transformCurveFit.FittedResult.ErrorMessage,
                    CalculationLogLevel.ExceptionError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The sampling range is the used points' X span, narrowed by XMin or XMax only where they
        /// lie inside it, and a null limit compares false and leaves the data bound. For data X
        /// from 0 to 10, with XMax 8 and no XMin, X runs from 0 to 8.
        /// </summary>
        private XYDataPoint GetPeakPoint(DataPoints dataPoints, string position, ITransformCurveFit transformCurveFit, int seriesNum)
        {
            var minimum = dataPoints.UsedPoints.Min(p => p.X);
            var maximum = dataPoints.UsedPoints.Max(p => p.X);

            var max = XMax < maximum ? XMax.GetValueOrDefault() : maximum;
            var min = XMin > minimum ? XMin.GetValueOrDefault() : minimum;
            var isMax = ReductionPeaks == ReductionPeaks.Maxima;

            // The running extreme starts at double.MinValue for maxima or double.MaxValue for
            // minima, so the first successful prediction replaces it. If no prediction succeeds,
            // the peak stays at X 0 with that starting Y.
            double x = 0;
            double y = isMax ? double.MinValue : double.MaxValue;

            var fitPoints = new List<XYDataPoint>();

            var count = 1;

            // With step 0.25 over 0 to 1, the curve is evaluated at 0, 0.25, 0.5, 0.75 and 1.
            // Every evaluation takes part in the peak search, whether or not it is plotted.
            for (var localX = min; localX <= max; localX += InterpolationIncrement)
            {
                var localY = CalcPoint(transformCurveFit, localX, isMax, ref x, ref y);
                // With PlotIncrements every sample is plotted, including NaN from failed
                // predictions. Otherwise only samples whose X exactly equals a used point's X are
                // kept.
                if (TransformSettings.PlotIncrements)
                {
                    fitPoints.Add(new XYDataPoint(count, localX, localY));
                    count++;
                }
                else
                {
                    if (double.IsNaN(localY) || !dataPoints.UsedPoints.Any(p => p.X == localX))
                    {
                        continue;
                    }

                    fitPoints.Add(new XYDataPoint(count, localX, localY));
                    count++;
                }
            }

            // Used X values that the step grid missed are evaluated here too, so both the peak
            // search and the plot cover every data X.
            if (!TransformSettings.PlotIncrements)
            {
                var pointsToAdd = dataPoints.UsedPoints.Where(p => !fitPoints.Any(s => s.X == p.X)).ToArray();
                if (pointsToAdd.Any())
                {
                    foreach (var pointToAdd in pointsToAdd)
                    {
                        var localY = CalcPoint(transformCurveFit, pointToAdd.X, isMax, ref x, ref y);
                        if (!double.IsNaN(localY))
                        {
                            fitPoints.Add(new XYDataPoint(count, pointToAdd.X, localY));
                            count++;
                        }
                    }
                }
            }

            // The peak is appended with index 0, and the series is then sorted by X, so the
            // late-added data X values and the peak fall into place on the line drawn at the
            // output matrix's Z index.
            var peakPoint = new XYDataPoint(0, x, y);
            fitPoints.Add(peakPoint);

            if (fitPoints.Count > 0)
            {
                AddSeriesForPosition(
                    fitPoints.OrderBy(p => p.X).ToList(),
                    position,
                    PointType.Point,
                    seriesNum,
                    OutputMatrix.ZIndex);
            }

            return peakPoint;
        }

        private ITransformCurveFit CreateCurveFit(IEnumerable<XYDataPoint> dataPoints)
        {
            // The fit method from the settings becomes a qualified name, and the used points are
            // copied as X/Y pairs for the factory.
            var fitBaseQualifiedName = FitHelper.GetFitBaseQualifiedName(TransformSettings.FitMethod);
            var curveFitData = new CurveFitData(dataPoints.Select(point => new CurveFitData.CurveFitDataPoint(point.X, point.Y)));

            return TransformContext.TransformCurveFitFactory.Create(curveFitData, fitBaseQualifiedName, null);
        }

        private double GetReductionPeak(XYDataPoint peakPoint)
        {
            return ReductionPeakResult == TransformSettingsXYReductionPeakFitResult.Peak
                    ? peakPoint.Y
                    : peakPoint.X;
        }

        /// <summary>
        /// Predicts Y at the given X and, on success, replaces the running extreme only on a
        /// strictly better value, so the earliest evaluated X wins a tie. A failed prediction is
        /// logged, leaves x and y unchanged and returns NaN.
        /// </summary>
        private double CalcPoint(ITransformCurveFit transformCurveFit, double point, bool isMax, ref double x, ref double y)
        {
            var predictResult = transformCurveFit.CalculateY(point);

            if (predictResult.Success)
            {
                if (isMax && y < predictResult.Result)
                {
                    y = predictResult.Result;
                    x = point;
                }
                else
                {
                    if (!isMax && y > predictResult.Result)
                    {
                        y = predictResult.Result;
                        x = point;
                    }
                }
            }
            else
            {
                CurrentLog.Write($"Cannot calculate Y from X={point}: {predictResult.ErrorMessage}", CalculationLogLevel.ExceptionError);
            }

            return predictResult.Success ? predictResult.Result : double.NaN;
        }

        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            errorMessage = null;

            double increment;
            if (!TryGetInterpolationIncrement(out increment, out errorMessage))
            {
                return false;
            }

            // These properties are assigned only after the increment passes, so a rejected setting
            // leaves them unset.
            InterpolationIncrement = increment;
            ReductionPeaks = GetReductionPeaks();
            ReductionPeakResult = GetReductionPeakResult();

            return true;
        }

        /// <summary>
        /// Empty or missing text falls back to a step of 0.1. double.TryParse applies the current
        /// culture's number format, and values such as 0 or -1 parse but are rejected, which keeps
        /// the sampling loop advancing.
        /// </summary>
        private bool TryGetInterpolationIncrement(out double increment, out string errorMessage)
        {
            increment = 0;
            errorMessage = null;

            if (!string.IsNullOrEmpty(TransformSettings.InterpolationIncrement))
            {
                double parsedIncrement;
                if (!double.TryParse(TransformSettings.InterpolationIncrement, out parsedIncrement))
                {
                    errorMessage = "Interpolation increment is invalid. Only double or integer values accepted.";
                    return false;
                }

                if (parsedIncrement <= 0)
                {
                    errorMessage = "Interpolation increment should be greater than zero.";
                    return false;
                }

                increment = parsedIncrement;
            }
            else
            {
                increment = 0.1;
            }

            return true;
        }

        private ReductionPeaks GetReductionPeaks()
        {
            return !TransformSettings.PeakSpecified
                ? ReductionPeaks.Maxima
                : TransformSettings.Peak;
        }

        private TransformSettingsXYReductionPeakFitResult GetReductionPeakResult()
        {
            return !TransformSettings.ResultSpecified
                ? TransformSettingsXYReductionPeakFitResult.Position
                : TransformSettings.Result;
        }

        private void AddDataToAnalysisControl(DataPoints dataPoints, string position, int seriesNum, XYDataPoint peakPoint, double result)
        {
            AddSeriesForPosition(dataPoints.UsedPointsWithFlagged, position, PointType.Normal, seriesNum, InputMatrix.ZIndex);
            AddSeriesForPosition(dataPoints.UnusedPoints, position, PointType.Unselected, seriesNum, InputMatrix.ZIndex);
            // The annotation rounds the sampled peak coordinates to six decimals, while the
            // description below uses the matrix formatters.
            AddAnnotation(peakPoint, position, $"Peak Fit ({Math.Round(peakPoint.X, 6)},{Math.Round(peakPoint.Y, 6)})", PointType.Point);

            var peakType = ReductionPeaks == ReductionPeaks.Maxima ? "Maximum" : "Minimum";
            var resultUnits = ReductionPeakResult == TransformSettingsXYReductionPeakFitResult.Position ? XAxisUnits : YAxisUnits;
            AddDescription(position, peakType + " point is (" + FormatValueAsDefault(peakPoint.X, XAxisUnits) + CsvFormatter.DetermineListSeparator(System.Globalization.CultureInfo.InvariantCulture) + " " + FormatValueAsInputMatrix(peakPoint.Y, YAxisUnits) + "), result is " + FormatValueAsOutputMatrix(result, resultUnits));

            AddXMovableAxis(position, XMin, seriesNum, true);
            AddXMovableAxis(position, XMax, seriesNum, false);
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, $"Peak Fit ({ReductionPeaks})", "Position", true);
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }

            // Listed after the base class's lines, showing values as resolved by validation.
            yield return "Fit Method: " + FitHelper.GetFitMethodStringForDisplaying(TransformSettings.FitMethod);
            yield return $"Interpolation Increment: {InterpolationIncrement}";
            yield return $"Peak: {ReductionPeaks}";
            yield return $"Plot Fit At Increments: {TransformSettings.PlotIncrements}";
            yield return $"Result: {ReductionPeakResult}";
        }
    }
}
