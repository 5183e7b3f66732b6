/*
 * Applies a user expression in the variable y to each input point of every used position of a one-
 * or two-dimensional matrix and builds an output matrix of calculated points at the same X values.
 * For each position that passes the flag and point check, each point is evaluated and the result
 * is written to the output matrix. Used, unflagged results are also gathered for the chart. Used
 * points that fail to evaluate are logged and replaced with empty points. Excluded results and
 * positions from the input are then merged back into the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using System.ComponentModel.Composition;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.Data.Pmc;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    [Export(typeof(TransformBase))]
    [ExportMetadata("TransformType", "XYExpression")]
    public class XYExpression : XYInputBase
    {
        /// <summary>
        /// Controls whether the input and not-used series are charted next to the calculated
        /// series; it stays true until ValidateTransformSettings copies
        /// ReductionSettings.ChartIncludeInput into it.
        /// </summary>
        bool _chartIncludeInput = true;


        /// <summary> Initializes a new instance of the XYExpression class.
        /// </summary>
        /// <param name="transform">A transfom</param>
        /// <param name="layoutDetails">A layout detail</param>
        public XYExpression(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        /// <summary>
        /// The output starts as an empty matrix shaped like the input, and only positions returned
        /// by GetAllUsedPosition are filled here.
        /// </summary>
        protected override IMatrix<double> GetCalculatedMatrix(dynamic matrix)
        {
            dynamic calcMatrix = MatrixHelper.GetEmptyMatrix(matrix);

            var positionIndexes = GetAllUsedPosition().ToList();

            var expression = ((MatrixTransformAnalysisTransformsTransformSettingsXYExpression)Transform.Settings.Item).Expression;
            // A null or empty expression falls back to "y", so each point is copied through with
            // its Y value unchanged.
            if (String.IsNullOrEmpty(expression))
            {
                expression = "y";
            }

            foreach (var positionIndex in positionIndexes)
            {
                // Matrix indexes are zero-based but position ids are looked up by one-based
                // number, so index 0 resolves the id of position 1.
                var positionId = LayoutDetails.GetPositionId((uint)(positionIndex + 1));

                if (CheckPositionNotFlaggedAndHasPoints(matrix[positionIndex], calcMatrix[positionIndex], positionId))
                {

                    List<DataPoint> dataPoints = CalculateDatapointsForPositions(matrix, positionIndex, positionId, false);

                    var dataPointsNotUsed = dataPoints.Where(point => !point.IsUsed).ToList();
                    var dataPointsUsed = dataPoints.Where(point => point.IsUsed).ToList();

                    // A position that yields no data points gets no calculated values; its output
                    // entry is flagged instead.
                    if (dataPoints.Count > 0)
                    {
                        var calcPoints = new List<DataPoint>();
                        for (int i = 0; i < dataPoints.Count; i++)
                        {
                            var dataPoint = dataPoints[i];

                            var evaluator = GetEvaluator();
                            evaluator.SetVariableValue("y", dataPoint.Y);

                            double calcValue;
                            // EvaluateSafe reports failure through its return value, and an empty
                            // or null string means success; calcValue is read only on that path.
                            var error = EvaluatorHelper.EvaluateSafe(evaluator, expression, out calcValue);
                            if (String.IsNullOrEmpty(error))
                            {
                                this.Logger.WriteCalculationLog(String.Format("Position {0} input point value y = {1}, expression {2} = {3}", positionId, dataPoint.Y, expression, calcValue), Analysis.Logger.AnalysisLoggerLevel.Detailed);
                                // Every successful result goes into the output matrix, even for
                                // flagged or not-used input; those points are stored flagged, so
                                // for example a not-used input point still appears but is marked.
                                MatrixHelper.AddCalculatedPoint(calcMatrix, new List<int> { positionIndex }, dataPoint.X, calcValue, dataPoint.IsFlagged || !dataPoint.IsUsed);

                                // Only used, unflagged results go into the chart's calculated
                                // series, and i keeps each point's index within the position's
                                // point list.
                                if (dataPoint.IsUsed && !dataPoint.IsFlagged)
                                {
                                    calcPoints.Add(new DataPoint(i, dataPoint.X, calcValue, true, false));
                                }
                            }
                            else if (dataPoint.IsUsed)
                            {
                                // The failure is logged only when the input point was used, and an
                                // empty point takes its place; a failing not-used point is skipped
                                // with no output entry at all.
                                WriteToErrorAndCalculationLog(error, positionId);
                                this.Logger.WriteCalculationLog(String.Format("Position {0} input point value y = {1}, expression {2} could not be evaluated", positionId, dataPoint.Y, expression), Analysis.Logger.AnalysisLoggerLevel.Detailed);
                                WriteToErrorAndCalculationLog(String.Format("Output matrix position {0} point is flagged.", positionId), positionId);
                                MatrixHelper.AddEmptyPoint(calcMatrix, new List<int> { positionIndex });
                            }
                        }

                        // A position whose points were all flagged, not used or failed adds no
                        // chart series.
                        if (calcPoints.Count > 0)
                        {
                            // Add the series to the graph.
                            AddDataToAnalysisControl(dataPointsUsed, calcPoints, dataPointsNotUsed, positionId, positionIndex);
                        }
                    }
                    else
                    {
                        this.Logger.WriteCalculationLog(String.Format("Position {0} has no value.", positionId), Analysis.Logger.AnalysisLoggerLevel.Detailed);
                        // Flag the point when it has no value.
                        calcMatrix[positionIndex].IsFlagged = true;
                    }
                }
            }

            // The runtime type selects the AddExcludedResults overload; any matrix that is not a
            // Matrix1D is cast to Matrix2D.
            if (matrix is Matrix1D<double>)
            {
                Matrix1D<double> calcMatrix1D = (Matrix1D<double>)calcMatrix;
                calcMatrix = MatrixHelper.AddExcludedResults(calcMatrix1D, (Matrix1D<double>)matrix, GetExcludedResults(), GetExcludedPosition());
            }
            else
            {
                Matrix2D<double> calcMatrix2D = (Matrix2D<double>)calcMatrix;
                calcMatrix = MatrixHelper.AddExcludedResults(calcMatrix2D, (Matrix2D<double>)matrix, GetExcludedResults(), GetExcludedPosition());
            }

            return (IMatrix<double>)calcMatrix;
        }

        protected override bool ValidateTransformSettings()
        {
            // The chart option is read here, during validation, so charts drawn before this call
            // use the default of true.
            _chartIncludeInput = ReductionSettings.ChartIncludeInput;
            return ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYExpression>();
        }

        public override Data.Xml.AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Expression", "Position", true);
        }

        private void AddDataToAnalysisControl(List<DataPoint> data, List<DataPoint> calcPoints, List<DataPoint> dataNotUsed, string position, int zSeriesNum)
        {
            // When the option is off, only the calculated series, its annotation and the two X
            // axes are added.
            if (_chartIncludeInput)
            {
                AddSeriesForPosition(data, position, Data.Helpers.PointType.Input, zSeriesNum);
                AddAnnotation(data.FirstOrDefault(), position, "Input", Data.Helpers.PointType.Input);
                AddSeriesForPosition(dataNotUsed, position, Data.Helpers.PointType.NotUsed, zSeriesNum);
                AddAnnotation(dataNotUsed.FirstOrDefault(), position, UnusedSeriesAnotationName, Data.Helpers.PointType.NotUsed);
            }
            AddSeriesForPosition(calcPoints, position, Data.Helpers.PointType.Calculated, zSeriesNum);
            AddAnnotation(calcPoints.FirstOrDefault(), position, "Calculated", Data.Helpers.PointType.Calculated);
            // Two movable X axes are placed at XMin and XMax for this series; the second call
            // passes false, unlike the first.
            AddXMovableAxis(position, XMin, zSeriesNum);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }
    }
}
