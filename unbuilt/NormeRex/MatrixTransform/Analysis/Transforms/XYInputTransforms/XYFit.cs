/*
 * Fits a curve of the configured method to each used position's X/Y points and writes the
 * predicted values into a new matrix of the same shape. ValidateTransformSettings reads the fit
 * method from the XYFit settings into _fitMethod, and GetCalculatedMatrix then uses it through
 * CreateCurveFit. Each successful fit also feeds chart series and a report description (equation,
 * coefficients, goodness) for that position. Subclasses that override ResultBasedOnFit get an
 * endpoint matrix and fill it in AddResultBasedOnFit instead of storing per-point predictions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ReportContents;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYFit : XYInputBase
    {
        /// <summary>
        /// Stays at its default until ValidateTransformSettings or the protected setter assigns it.
        /// </summary>
        private FitMethod _fitMethod;

        protected FitMethod FitMethod
        {
            get { return _fitMethod; }
            set { _fitMethod = value; }
        }

        public XYFit(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        { }

        protected override IMatrix<Double> GetCalculatedMatrix(dynamic matrix)
        {
            // An endpoint matrix is used when a subclass reports results through
            // AddResultBasedOnFit; otherwise each input X gets its own predicted point.
            var outMatrix = ResultBasedOnFit
                ? MatrixHelper.GetEmptyEndpointMatrix(matrix)
                : MatrixHelper.GetEmptyMatrix(matrix);

            foreach (var posIndex in GetAllUsedPosition().ToList())
            {
                // Position ids are looked up 1-based, so index 0 maps to id 1.
                var position = LayoutDetails.GetPositionId((UInt32)posIndex + 1);

                if (!CheckPositionNotFlaggedAndHasPoints(matrix[posIndex], outMatrix[posIndex], position)) { continue; }

                List<DataPoint> dataPoints = CalculateDatapointsForPositions(matrix, posIndex, null, false);
                // These three lists split the points by IsUsed and IsFlagged: the first holds
                // points with IsUsed false, the second holds IsUsed points that are not flagged
                // (the only points fitted), and the third holds every IsUsed point.
                var dataNotFlagged = dataPoints.Where(point => !point.IsUsed).ToList();
                var dataNotUsed = dataPoints.Where(point => point.IsUsed && !point.IsFlagged).ToList();
                var dataUsed = dataPoints.Where(point => point.IsUsed).ToList();
                Logger.WriteCalculationLog(String.Format("Position {0}, {1} fitted to {2} points (in range x >= {3} and x<= {4})",
                    position, _fitMethod, dataNotUsed.Count, XMin != null ? XMin.ToString() : "NoValue", XMax != null ? XMax.ToString() : "NoValue"), AnalysisLoggerLevel.Summary);

                if (dataNotUsed.Count > 0)
                {
                    // Only the IsUsed, unflagged points feed the fit, but predictions below are
                    // made for every point.
                    var fitBase = CreateCurveFit(dataNotUsed);

                    FitResult result;
                    try
                    {
                        result = fitBase.Fit();
                    }
                    catch (Exception exception)
                    {
                        // A thrown fit error is logged and only this position is skipped, leaving
                        // its output slot as initialised.
                        WriteToErrorAndCalculationLog(exception.Message, position, -1);
                        continue;
                    }
                    if (result.Success)
                        Logger.WriteCalculationLog("Fit success.", AnalysisLoggerLevel.Summary);
                    else
                    {
                        WriteToErrorAndCalculationLog(result.ErrorMessage, position, -1);
                        continue;
                    }
                    CurveFitHelper.LogFitData(Logger, fitBase);

                    var tableData = new List<DataPoint>();

                    //Calculate
                    for (int i = 0; i < dataPoints.Count; i++)
                    {
                        var dp = dataPoints[i];
                        var predictResult = fitBase.CalculateY(dp.X);
                        if (predictResult.Success)
                        {
                            var dataPoint = new DataPoint(i, dp.X, predictResult.Result, true);
                            if (!ResultBasedOnFit)
                                MatrixHelper.AddCalculatedPoint(outMatrix, new List<Int32> { posIndex }, dataPoint.X, dataPoint.Y, dp.IsFlagged || !dp.IsUsed);
                            if (dp.IsUsed && !dp.IsFlagged)
                                tableData.Add(dataPoint);
                        }
                        else
                            WriteToErrorAndCalculationLog(String.Format("Cannot calculate Y from X={0}: {1}", dp.X, predictResult.ErrorMessage), position, -1);
                    }

                    if (ResultBasedOnFit)
                        AddResultBasedOnFit(outMatrix, posIndex, fitBase, position);

                    if (tableData.Count > 0)
                    {
                        // The chart gets all IsUsed points as input, the predictions for the
                        // fitted points as the fitted series, and the points with IsUsed false as
                        // the unused series.
                        AddDataToAnalysisControl(dataUsed, tableData, dataNotFlagged, position, posIndex);
                    }

                    //Add report
                    var reportContents = GetReportContentForDescription(fitBase).Where(x => x != null).ToList();
                    if (reportContents.Any())
                    {
                        var report = ConvertToReport(reportContents);
                        if (report != null && report.Items.Length > 0)
                            AddDescription(position, report);
                    }
                }
                else
                {
                    Logger.WriteCalculationLog(String.Format("Position {0} has no value.", position), AnalysisLoggerLevel.Detailed);
                    // With no point both IsUsed and unflagged, no fit is attempted and the whole
                    // position is flagged.
                    outMatrix[posIndex].IsFlagged = true;
                }
            }

            // Any non-1D input is cast to Matrix2D here, so only those two matrix shapes can reach
            // this step.
            if (!ResultBasedOnFit && matrix is Matrix1D<Double>)
                outMatrix = MatrixHelper.AddExcludedResults((Matrix1D<Double>) outMatrix, (Matrix1D<Double>) matrix,
                    GetExcludedResults(), GetExcludedPosition());
            else if (!ResultBasedOnFit)
                outMatrix = MatrixHelper.AddExcludedResults((Matrix2D<Double>) outMatrix, (Matrix2D<Double>) matrix,
                    GetExcludedResults(), GetExcludedPosition());

            return outMatrix;
        }

        /// <summary>
        /// Hook for subclasses whose ResultBasedOnFit is true; it is called once per successfully
        /// fitted position, after all points have been predicted.
        /// </summary>
        protected virtual void AddResultBasedOnFit(object outMatrix, int posIndex, CurveFitBase fitBase, string position)
        { }

        protected virtual bool ResultBasedOnFit
        {
            get { return false; }
        }

        /// <summary>
        /// Only X and Y of each point go into the curve fit data; the IsUsed and IsFlagged state is
        /// already applied by the caller.
        /// </summary>
        private CurveFitBase CreateCurveFit(List<DataPoint> dataPoints)
        {
            var fitMethod = CurveFitHelper.GetFitMethodString(_fitMethod);
            var curveFitData =
                new CurveFitData(
                    dataPoints.Select(
                        point => new CurveFitData.CurveFitDataPoint(point.X, point.Y)));
            return CurveFitFactory.Create(fitMethod, String.Empty, curveFitData, true);
        }

        /// <summary>
        /// Returns false without touching _fitMethod when the settings are not XYFit settings.
        /// </summary>
        protected override bool ValidateTransformSettings()
        {
            if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYFit>())
                return false;

            _fitMethod = ((MatrixTransformAnalysisTransformsTransformSettingsXYFit)Transform.Settings.Item).FitMethod;

            return true;
        }

        private IEnumerable<IReportContent> GetReportContentForDescription(CurveFitBase fitBase)
        {
            yield return GetEquationContentForDescription(fitBase, "FitEquationWithValues1");
            yield return ReportContentCreatorHelper.GetCoefficientTable(fitBase, "CoefficientTable1");
            yield return ReportContentCreatorHelper.GetGoodnessTable(fitBase, "GoodnessTable1");
        }

        private IReportContent GetEquationContentForDescription(CurveFitBase fitBase, string id)
        {
            return new EquationContent(id, fitBase, EquationType.FitEquationWithValues, FitMethod);
        }

        #region DisplayingAppSpecifics

        public override AnalysisControl CreateAnalysisControl(String id)
        {
            return GetAnalysisControl(id, "Fit", "Position", true);
        }

        /// <summary>
        /// Each series gets an annotation taken from its first point. Fitted values are drawn as a
        /// line for endpoint-based subclasses and as points otherwise. Two movable X axes mark XMin
        /// and XMax, the last argument telling which one is the lower bound.
        /// </summary>
        private void AddDataToAnalysisControl(List<DataPoint> data, List<DataPoint> fitPoints, List<DataPoint> dataNotUsed, string position, Int32 zSeriesNum)
        {
            AddSeriesForPosition(data, position, PointType.Input, zSeriesNum);
            AddAnnotation(data.FirstOrDefault(), position, "Input", PointType.Input);

            if (ResultBasedOnFit)
                AddLine(fitPoints, position, PointType.Fitted, zSeriesNum);
            else
                AddSeriesForPosition(fitPoints, position, PointType.Fitted, zSeriesNum);
            AddAnnotation(fitPoints.FirstOrDefault(), position, CurveFitHelper.GetFitMethodStringForDisplaying(_fitMethod), PointType.Fitted);
            AddSeriesForPosition(dataNotUsed, position, PointType.NotUsed, zSeriesNum);
            AddAnnotation(dataNotUsed.FirstOrDefault(), position, UnusedSeriesAnotationName, PointType.NotUsed);
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }

        #endregion
    }
}
