/*
 * Combines two input matrices into one output matrix, position by position, by evaluating a user
 * expression in which x is a point's Y value from the first input and y is the matching point's Y
 * value from the second. PerformPrivate checks the input count and type, then the settings, logs
 * them, and hands the list to GetCalculatedMatrix. That method walks every used position, pairs
 * points by index, writes each result or an empty point into the output, and feeds per-position
 * chart series and X-limit axes to the analysis control. The _chartIncludeInput field decides
 * whether input series are charted.
 */
#region using

using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;

#endregion

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYDualExpression : XYInputBase
    {
        /// <summary>
        /// Defaults to true and is replaced by the ChartIncludeInput setting whenever
        /// ValidateTransformSettings runs.
        /// </summary>
        private bool _chartIncludeInput = true;

        public XYDualExpression(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {

        }

        protected override IEnumerable<IMatrix<double>> PerformPrivate(IEnumerable<IMatrix<double>> inputMatrices)
        {
            // The list is built once so that validation and the later index access see the same
            // materialised sequence.
            var matrices = inputMatrices.ToList();
            // A count or type failure yields no output at all, whereas a settings failure below
            // still yields one flagged matrix built from the first input.
            if (!ValidateMatrixCountAndType(matrices))
                return Enumerable.Empty<IMatrix<double>>();

            // Validate settings before calculations
            if (!ValidateSettings())
                return new List<IMatrix<double>> { GetFlaggedMatrix(matrices[0])};

            Logger.WriteCalculationLog(
                string.Format("Transform settings: XAxis={0}, YAxis={1}, XMin={2}, XMax={3}.", XAxisData, YAxisData, ReductionSettings.XMin, ReductionSettings.XMax), 
                AnalysisLoggerLevel.Summary);

            return new List<IMatrix<double>> { GetCalculatedMatrix(matrices) };
        }

        private IMatrix<double> GetCalculatedMatrix(IEnumerable<IMatrix<double>> inputMatrices)
        {
            // The indexes 0 and 1 rely on the list holding at least two matrices. Casting to
            // dynamic lets the posNum indexing and the IsFlagged assignment resolve at run time.
            var firstInputMatrix = (dynamic)inputMatrices.ToList()[0];
            var secondInputMatrix = (dynamic)inputMatrices.ToList()[1];
            // The output starts as an empty matrix shaped from the first input, and points are
            // appended to it position by position.
            dynamic calculatedMatrix = MatrixHelper.GetEmptyMatrix(firstInputMatrix);
            
            var positions = GetAllUsedPosition().ToList();
            var expression = ((MatrixTransformAnalysisTransformsTransformSettingsXYDualExpression)Transform.Settings.Item).Expression;
            // A null or empty expression falls back to x-y, so x = 5 and y = 3 give 2.
            if(string.IsNullOrEmpty(expression))
                expression = "x-y";

            foreach (var posNum in positions)
            {
                // posNum is a zero-based index, while the layout lookup takes a one-based number,
                // so posNum 0 is looked up as 1.
                var position = LayoutDetails.GetPositionId((uint)(posNum + 1));
                // The position is computed only when the check passes for both inputs. Otherwise
                // nothing further is added for it here.
                if (CheckPositionNotFlaggedAndHasPoints(firstInputMatrix[posNum], calculatedMatrix[posNum], position) && CheckPositionNotFlaggedAndHasPoints(secondInputMatrix[posNum], calculatedMatrix[posNum], position))
                {
                    List<DataPoint> input1 = CalculateDatapointsForPositions(firstInputMatrix, posNum, position, false);
                    List<DataPoint> input2 = CalculateDatapointsForPositions(secondInputMatrix, posNum, position, false);

                    // The used and unused split is only for charting; the calculation loop below
                    // works on the full input1 and input2 lists.
                    List<DataPoint> input1_NotUsed = input1.Where(point => point.IsUsed == false).ToList();
                    List<DataPoint> input2_NotUsed = input2.Where(point => point.IsUsed == false).ToList();

                    List<DataPoint> input1_Used = input1.Where(point => point.IsUsed == true).ToList();
                    List<DataPoint> input2_Used = input2.Where(point => point.IsUsed == true).ToList();

                    // Only the first input's count is tested. An empty second input still reaches
                    // the chart calls, but the loop evaluates nothing.
                    if (input1.Count > 0)
                    {
                        var dataPointsCalc = new List<DataPoint>();
                        // Points are paired by index up to the shorter list, so 10 and 8 points
                        // give 8 results. Every result takes its X from the first input.
                        for (int i = 0; i < input1.Count && i<input2.Count ; i++)
                        {
                            var input1Point = input1[i];
                            var input2Point = input2[i];
                            
                            // A fresh evaluator is created for each pair, so the variable values
                            // set for one pair cannot leak into the next.
                            var evaluator = GetEvaluator();

                            evaluator.SetVariableValue("x", input1Point.Y);
                            evaluator.SetVariableValue("y", input2Point.Y);

                            double value;
                            // An empty or null result string means success, with the result in
                            // value. Any other string is the error message.
                            var evaluateSafeResult = EvaluatorHelper.EvaluateSafe(evaluator, expression, out value);

                            if (string.IsNullOrEmpty(evaluateSafeResult))
                            {
                                Logger.WriteCalculationLog(string.Format("Position {0} first input point value x = {1}, second input point value y = {2},  expression {3} = {4}", position, input1Point.Y, input2Point.Y, expression, value), AnalysisLoggerLevel.Detailed);
                                // If either point is flagged or unused, the result is still
                                // written to the matrix, but flagged, and it is kept out of the
                                // calculated chart series.
                                var flagged = (input1Point.IsFlagged || input2Point.IsFlagged || !input1Point.IsUsed || !input2Point.IsUsed);

                                MatrixHelper.AddCalculatedPoint(calculatedMatrix, new List<int> { posNum }, input1Point.X, value, flagged);
                                if(!flagged)
                                    dataPointsCalc.Add(new DataPoint(i, input1Point.X, value, true, false));
                            }
                            else
                            {
                                // A failed evaluation is logged and replaced with an empty point
                                // only when both points are used. Otherwise it is dropped
                                // silently, so the output can hold fewer points than there are
                                // pairs.
                                if (input1Point.IsUsed && input2Point.IsUsed)
                                {
                                    WriteToErrorAndCalculationLog(evaluateSafeResult, position, -1);
                                    Logger.WriteCalculationLog(string.Format("Position {0} first input point value x = {1}, second input point value y = {2},  expression {3} could not be evaluated", position, input1Point.Y, input2Point.Y, expression), AnalysisLoggerLevel.Detailed);
                                    WriteToErrorAndCalculationLog(string.Format("Output matrix position {0} point is flagged.", position), position, -1);
                                    MatrixHelper.AddEmptyPoint(calculatedMatrix, new List<int> { posNum });
                                }
                            }
                            
                        }
                                                
                        // The last argument, 0 or 1, selects which InputMatrixInfo entry names the
                        // series annotation.
                        AddInputDataToAnalysisControl(input1_Used, input1_NotUsed, position, posNum, 0);
                        AddInputDataToAnalysisControl(input2_Used, input2_NotUsed, position, posNum, 1);
                        AddCalculatedAndMovableAxisToAnalysisControl(dataPointsCalc, position, posNum);
                    }
                    else
                    {
                        Logger.WriteCalculationLog(string.Format("Position {0} has no value.", position), AnalysisLoggerLevel.Detailed);
                        // With no points in the first input, the whole output position is marked
                        // as flagged.
                        calculatedMatrix[posNum].IsFlagged = true;
                    }
                }
            }
            return calculatedMatrix;
        }

        protected override bool ValidateTransformSettings()
        {
            // The setting is cast to bool before the settings type is validated.
            _chartIncludeInput = (bool)ReductionSettings.ChartIncludeInput;
            return ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYDualExpression>();
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            // The analysis control is titled "Dual Expression" and is keyed by position.
            return GetAnalysisControl(id, "Dual Expression", "Position", true);
        }

        private void AddInputDataToAnalysisControl(List<DataPoint> data, List<DataPoint> dataNotUsed, string position, int zSeriesNum,int zMatrixId)
        {
            // When input charting is off, neither the used nor the unused input series is added,
            // and neither are their annotations.
            if(_chartIncludeInput)
            {
                //for input 
                AddSeriesForPosition(data, position, PointType.Input, zSeriesNum,zMatrixId);
                AddAnnotation(data.FirstOrDefault(), position, string.Format("Input({0})", InputMatrixInfo[zMatrixId].Name), PointType.Input);
                //for input not used
                AddSeriesForPosition(dataNotUsed, position, PointType.InputNotUsed, zSeriesNum, zMatrixId);
                AddAnnotation(dataNotUsed.FirstOrDefault(), position, UnusedSeriesAnotationName + string.Format("({0})", InputMatrixInfo[zMatrixId].Name), PointType.InputNotUsed);
            }
        }

        private void AddCalculatedAndMovableAxisToAnalysisControl(List<DataPoint> calcPoints, string position, int zSeriesNum)
        {
            //for calculated
            if(calcPoints.Count>0)
            {
                // The calculated series is always registered against matrix id 0.
                AddSeriesForPosition(calcPoints, position, PointType.Calculated, zSeriesNum, 0);
                AddAnnotation(calcPoints.FirstOrDefault(), position, "Calculated", PointType.Calculated);
            }
            // The XMin and XMax movable axes are added for every processed position, even when
            // there are no calculated points to chart.
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }
    }
}
