/*
 * Reduces each position's XY points to one number: it fits a curve to the used, unflagged points,
 * samples the fit across an X window, and keeps the highest or lowest predicted Y.
 * ValidateTransformSettings has to run before CalcData, because it sets the sampling step that
 * CalcData's loop reads. CalcData calls CalcPoint for each sample, and CalcPoint updates the
 * running peak through its ref parameters. CalcData then adds fitted, input and bad-input series,
 * an annotation, a description and two movable X axes for the position. The value returned is the
 * peak's X or its Y, chosen by the Result setting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Engine;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYReductionPeakFit : XYReductionBase
    {
        /// <summary>
        /// Sampling step along X for the fitted curve, set by ValidateTransformSettings; it is 0.1
        /// when the setting is empty.
        /// </summary>
        private double _interpolationIncrement;
        private const string TransformName = "XY Reduction Peak From Fit";

        public XYReductionPeakFit(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        protected override bool ValidateTransformSettings()  
        {
            if (!string.IsNullOrEmpty(ReductionSettings.InterpolationIncrement))
            {
                // Parsed with the invariant culture, so "0.5" is accepted and "0,5" is rejected
                // whatever the current culture is.
                if (!double.TryParse(ReductionSettings.InterpolationIncrement, NumberStyles.Float, CultureInfo.InvariantCulture, out _interpolationIncrement))
                {
                    throw new InvalidTransformConfigurationException("Interpolation increment is invalid. Only double or integer values accepted.")
                    { TransformName = TransformName, TransformNumber = TransformIndex + 1 };
                }
                if (_interpolationIncrement <= 0)
                    throw new InvalidTransformConfigurationException("Interpolation increment should be greater than zero.")
                    { TransformName = TransformName, TransformNumber = TransformIndex + 1 };
            }
            else
            {
                _interpolationIncrement = 0.1;
            }

            // Checked only when both bounds are set; equal bounds pass.
            if(XMax.HasValue && XMin.HasValue)
            {
                if (XMax.Value < XMin.Value)
                    throw new InvalidTransformConfigurationException(
                        "X Maximum coordinate should be greater than X Minimum")
                    { TransformNumber = TransformIndex + 1, TransformName = TransformName };
            }

            return ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFit>();
        }

        protected override double? CalcData(List<DataPoint> dataPoints, string position)
        {
            // allPoitns holds only points whose IsUsed is false, and they are drawn as bad input.
            // pointsForGraph (used and unflagged) is what the curve is fitted to, while
            // pointsForFit (all used points, flagged included) is drawn as input.
            List<DataPoint> allPoitns = dataPoints.Where(s => !s.IsUsed).ToList();
            List<DataPoint> pointsForGraph = dataPoints.Where(s => s.IsUsed && !s.IsFlagged).ToList();
            List<DataPoint> pointsForFit = dataPoints.Where(s => s.IsUsed).ToList();
            // Min and Max throw on an empty sequence, so this step needs at least one used,
            // unflagged point.
            double dataMin = pointsForGraph.Min(p => p.X);
            double dataMax = pointsForGraph.Max(p => p.X);
            // The bounds can only narrow the data range. With data X from 2 to 10, XMax 12 gives
            // max 10 and XMax 8 gives max 8.
            double max = XMax.HasValue && XMax.Value < dataMax ? XMax.Value : dataMax;
            double min = XMin.HasValue && XMin.Value > dataMin ? XMin.Value : dataMin;
            
            var curveFit = CreateCurveFit(pointsForGraph);
            FitResult result;
            try
            {
                result = curveFit.Fit();
            }
            catch (Exception e)
            {
                // A fit that throws is logged, and the position yields null instead of passing the
                // exception on.
                WriteToErrorAndCalculationLog(e.Message, position);
                return null;
            }
            if (result.Success)
                Logger.WriteCalculationLog("Fit success.", AnalysisLoggerLevel.Summary);
            else
            {
                WriteToErrorAndCalculationLog(result.ErrorMessage, position);
                return null;
            }
            CurveFitHelper.LogFitData(Logger, curveFit);

            var peak = ReductionSettings.PeakSpecified ? ReductionSettings.Peak : default(MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitPeak);
            // An unspecified Peak, or one equal to the enum default, means searching for the
            // maximum.
            var isMax = peak == default(MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitPeak);
            double peakX = 0;
            // The seed is the opposite extreme, so the first successful prediction always replaces
            // it.
            var resultType = isMax ? double.MinValue : double.MaxValue;
            var fitPoints = new List<DataPoint>();

            var pos = 1;

            // The step is added again and again, so floating-point drift builds up. For example,
            // 0.1 + 0.1 + 0.1 gives 0.30000000000000004, which may never equal a data X exactly,
            // and a sample at max itself can be missed.
            for (double i = min; i <= max; i += _interpolationIncrement)
            {
                var m = CalcPoint(curveFit, i, isMax, position, ref peakX, ref resultType);
                // Without PlotIncrements, a sample is kept only when it lands exactly on a data X
                // and predicts successfully. With PlotIncrements, every sample is kept, including
                // NaN results from failed predictions.
                if (!ReductionSettings.PlotIncrements)
                {
                    if (!double.IsNaN(m) && pointsForGraph.Any(p => p.X == i))
                    {
                        fitPoints.Add(new DataPoint(pos++, i, m));
                    }
                }
                else
                {
                    fitPoints.Add(new DataPoint(pos++, i, m));
                }
            }

            if (!ReductionSettings.PlotIncrements)
            {
                // Data X values inside the window that the loop did not hit exactly are evaluated
                // directly. This way those X values are plotted and also take part in the peak
                // search.
                var pointsNotInFit = pointsForGraph.Where(p => p.X >= min && p.X <= max && !fitPoints.Any(s => s.X == p.X)).ToArray();
                if (pointsNotInFit.Any())
                {
                    foreach (var point in pointsNotInFit)
                    {
                        var res = CalcPoint(curveFit, point.X, isMax, position, ref peakX, ref resultType);
                        if (!double.IsNaN(res))
                        {
                            fitPoints.Add(new DataPoint(pos++, point.X, res));
                        }
                    }
                }
            }

            // If no prediction succeeded, peakX stays 0 and Y is still the MinValue or MaxValue
            // seed.
            DataPoint maxPoint = new DataPoint(0, peakX, resultType, true, false);
            fitPoints.Add(maxPoint);

            var id = GetPositionById(position, LayoutDetails.Width);

            if (fitPoints.Count > 0)
                AddSeriesForPosition(fitPoints.OrderBy(p => p.X).ToList(), position, PointType.SecondaryInput, id);
            // When Result is the enum default, the result is the peak's X; otherwise it is the
            // peak's Y.
            double result2 = (ReductionSettings.Result == default(MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult)) ? maxPoint.X : maxPoint.Y;
            AddSeriesForPosition(pointsForFit, position, PointType.Input, id);
            AddSeriesForPosition(allPoitns, position, PointType.BadInput, id);
            AddAnnotation(maxPoint, position, string.Format("Peak Fit ({0},{1})",
                                                                   Math.Round(maxPoint.X, 6),
                                                                   Math.Round(maxPoint.Y, 6)), PointType.SecondaryInput);
           
            string searchMethod = isMax ? "Maximum" : "Minimum";
            // X, Y and the result each go through a different formatter. The separator between X
            // and Y follows the current culture's CSV separator.
            AddDescription(position, string.Format(
                "{0} point is ([[{1}]]{2} [[{3}]]), result is [[{4}]]",
                searchMethod,
                FormatValueAsDefault(maxPoint.X),
                CsvFormatter.DetermineSeparator(System.Globalization.CultureInfo.CurrentCulture),
                FormatValueAsInputMatxix(maxPoint.Y),
                FormatValueAsOutputMatxix(result2)));
            // These axes mark the clipped window's lower and upper bounds.
            AddXMovableAxis(position, min, id, true);
            AddXMovableAxis(position, max, id, false);

            Logger.WriteCalculationLog(string.Format("Position {0} Peak Point ({1}) found at ({2}, {3}) result = {4}.",
                position, peak, maxPoint.X, maxPoint.Y, result2), AnalysisLoggerLevel.Summary);
            return result2;
        }
        /// <summary>
        /// Predicts Y at the given X and replaces the running peak (x, y) when the prediction beats
        /// it. It returns the prediction, or NaN when the fit cannot evaluate this X.
        /// </summary>
        private double CalcPoint(CurveFitBase fitBase, double point, bool isMax, string position, ref double x, ref double y)
        {
            PredictResult peakValue = fitBase.CalculateY(point);
            if (peakValue.Success)
            {
                if (isMax)
                {
                    if (y < peakValue.Result)
                    {
                        y = peakValue.Result;
                        x = point;
                    }
                }
                else
                {

                    // In minimum mode a value replaces the peak only when strictly lower, so ties
                    // keep the earlier X.
                    if (y > peakValue.Result)
                    {
                        y = peakValue.Result;
                        x = point;
                    }
                }
            }
            else
            {
                // A failed prediction is logged and does not stop the sampling.
                WriteToErrorLog(
                    string.Format("Cannot calculate Y from X={0}: {1}", point, peakValue.ErrorMessage),
                    position);
            }
            return peakValue.Success ? peakValue.Result : double.NaN;
        }

        private CurveFitBase CreateCurveFit(IEnumerable<DataPoint> dataPoints)
        {
            string bestParams = CurveFitHelper.GetFitMethodString(ReductionSettings.FitMethod);
            // Only X and Y go into the fit data; flags are dropped here because the caller has
            // already filtered the points.
            var data = new CurveFitData(dataPoints.Select(point => new CurveFitData.CurveFitDataPoint(point.X, point.Y)));
            return CurveFitFactory.Create(bestParams, String.Empty, data);
        }
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            // The label shows the Peak setting, or the enum default when it is not specified.
            var peak = ReductionSettings.PeakSpecified ? ReductionSettings.Peak : default(MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakPeak);
            return GetAnalysisControl(id, string.Format("Peak Fit ({0})", peak), "Position", true);
        }
    }
}
