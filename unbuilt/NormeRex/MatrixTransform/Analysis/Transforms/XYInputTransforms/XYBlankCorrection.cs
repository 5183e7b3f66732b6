/*
 * Subtracts an averaged blank from every data point of each position in a one- or two-dimensional
 * XY input matrix. GetCalculatedMatrix first calls PrepareBlankValueSettings, which checks the
 * settings and stores the matrix, blank type and blank group in fields. CalculateBlankValueByGroup
 * then reads those fields and averages, per data-point index, the Y values of the blank positions
 * of that type and group into _blankValue. The blank is computed once for a numeric group, or
 * again for each position when the group comes from the position itself or from an expression, so
 * _blankValue is shared state that each call overwrites. Excluded positions are skipped in the
 * loop and merged back at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYBlankCorrection : XYInputBase
    {
        /// <summary>
        /// Blank per data-point index; null means the last lookup found no usable blank positions,
        /// and every position that reaches that check is then flagged.
        /// </summary>
        private Position1D<decimal> _blankValue = null;
        private BlankCorrection.BlankCorrectionGroupType _groupType;
        private int _type;
        private string _strGroup;
        /// <summary>
        /// Kept so CalculateBlankValueByGroup can read the input matrix; it is set only after the
        /// settings checks pass.
        /// </summary>
        private dynamic _matrix;

        public XYBlankCorrection(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {}

        /// <summary>
        /// Returns false without touching the fields when the group is empty, the type is
        /// unspecified, or the type is not among the used types; the caller then returns the empty
        /// output matrix.
        /// </summary>
        private bool PrepareBlankValueSettings(object matrix)
        {
            MatrixTransformAnalysisTransformsTransformSettingsXYBlankCorrection blankSettings = ReductionSettings as MatrixTransformAnalysisTransformsTransformSettingsXYBlankCorrection;
            if (string.IsNullOrEmpty(blankSettings.BlankGroup) || !blankSettings.BlankTypeSpecified)
            {
                WriteToErrorAndCalculationLog("BlankGroup or BlankType is not specified. Output matrix values are flagged.");
                return (false);
            }

            if (!GetUsedTypes().Contains(blankSettings.BlankType))
            {
                Logger.WriteCalculationLog("There is no valid BlankType. Output matrix values are flagged.", AnalysisLoggerLevel.Summary);
                return (false);
            }

            _matrix = matrix;
            _type = blankSettings.BlankType;
            _strGroup = blankSettings.BlankGroup;
            _groupType = BlankCorrection.GetGroupType(blankSettings.BlankGroup);
            return (true);
        }

        /// <summary>
        /// Fills _blankValue from all blank positions of _type in the given group, or leaves it
        /// null when none qualify.
        /// </summary>
        private void CalculateBlankValueByGroup(int group)
        {
            // Reset first so a group with no valid blanks yields null instead of the previous
            // group's blank.
            _blankValue = null;

            // Container ids are 1-based while the matrix is indexed from 0, hence the minus one
            // here and the plus one before each GetPositionId call.
            IEnumerable<int> positionIds = Container.GetPositionIdsByTypeAndGroup(new SampleInfo(_type, group)).Select(x => (int)x - 1);
            List<int> usedPositions = new List<int>();
            List<List<XYInputBase.DataPoint>> listOfPoints = new List<List<XYInputBase.DataPoint>>();
            // Tracks the longest point list so the blank has an entry for every index any blank
            // position has.
            int dataPointCount = -1;
            foreach (int posId in positionIds)
            {
                dynamic point;
                if (!(_matrix[posId].IsFlagged || !_matrix[posId].HasPoints))
                {
                    point = CalculateDatapointsForPositions(_matrix, posId, LayoutDetails.GetPositionId((uint)(posId + 1)));
                    // A blank position with any null data point is left out entirely, not just at
                    // that index.
                    if (!point.Contains(null))
                    {
                        if (point.Count > dataPointCount)
                            dataPointCount = point.Count;

                        usedPositions.Add(posId);

                        listOfPoints.Add(point);
                    }
                }
            }

            if (usedPositions.Count == 0)
            {
                Logger.WriteCalculationLog("There is no valid positions for specified Blank type and Blank group.", AnalysisLoggerLevel.Summary);
                return;
            }

            string positionText = string.Join(", ", usedPositions.Select(x => LayoutDetails.GetPositionId((uint)(x + 1))));
            Logger.WriteCalculationLog(string.Format("Used blank positions: {0}.", positionText), AnalysisLoggerLevel.Summary);

            _blankValue = new Position1D<decimal>(Enumerable.Empty<decimal>());
            // Example: two blanks with Y at index 0 of 2.0 and 4.0 give 3.0; if the second has
            // only one point, index 1 averages the first alone; an index with no used, unflagged
            // point stores a flagged entry.
            for (int dataPoint = 0; dataPoint < dataPointCount; dataPoint++)
            {
                decimal blankTotalValue = 0;
                int blankUsed = 0;
                foreach (List<XYInputBase.DataPoint> point in listOfPoints)
                {
                    if (point != null && point.Count > dataPoint && !point[dataPoint].IsFlagged && point[dataPoint].IsUsed)
                    {
                        blankTotalValue += (decimal)point[dataPoint].Y;
                        blankUsed++;
                    }
                }

                if (blankUsed > 0)
                    _blankValue.Add(new Point1D<decimal>(blankTotalValue/blankUsed));
                else
                    _blankValue.Add(Point1D<decimal>.Flagged);
            }

            // Flagged or missing entries become null and show as empty fields between the commas.
            Logger.WriteCalculationLog(string.Format("Blank value: {0}.",
                                                string.Join(", ",
                                                            _blankValue.Select(
                                                                x => (x.IsFlagged || !x.HasValue) ? null : x.Value.ToString()))),
                                       AnalysisLoggerLevel.Summary);
        }

        protected override IMatrix<double> GetCalculatedMatrix(dynamic matrix)
        {
            dynamic blankSettingsResult = PrepareBlankValueSettings(matrix);
            bool isMatrix1D = matrix is Matrix1D<double>;
            // Starts empty and is returned as is when the settings fail.
            dynamic outputMatrix = MatrixHelper.GetEmptyMatrix(matrix);
            if (!blankSettingsResult)
                return (outputMatrix);

            // A numeric group gives one blank for the whole matrix, computed before the loop.
            if (_groupType == BlankCorrection.BlankCorrectionGroupType.Number)
                CalculateBlankValueByGroup(BlankCorrection.GetGroupNumber(_strGroup));

            List<int> excludedPositions = GetExcludedPosition().ToList();
            for (int posId = 0; posId < matrix.Count; posId++)
            {
                string posIdText = LayoutDetails.GetPositionId((uint)(posId + 1));

                // Excluded positions get no output here; AddExcludedResults fills them in after
                // the loop.
                if (excludedPositions.Contains(posId))
                    continue;

                if (excludedPositions.Contains(posId) || matrix[posId].IsFlagged)
                {
                    outputMatrix[posId].IsFlagged = true;

                    Logger.WriteCalculationLog(string.Format("Position {0} is flagged.", posIdText),
                                          AnalysisLoggerLevel.Detailed);
                    continue;
                }

                if (!matrix[posId].HasPoints)
                {
                    Logger.WriteCalculationLog(string.Format("Position {0} has no points.", posIdText),
                                          AnalysisLoggerLevel.Detailed);
                    continue;
                }

                SampleInfo sample = GetSample(posId);

                // Group type X uses the position's own sample group, so the blank is recomputed
                // per position.
                if (_groupType == BlankCorrection.BlankCorrectionGroupType.X)
                    CalculateBlankValueByGroup(sample.Group);

                if (_groupType == BlankCorrection.BlankCorrectionGroupType.Expression)
                {
                    // The expression is evaluated per position with its own group; a null result
                    // flags the position without computing a blank.
                    int? blankGroup = BlankCorrection.EvaluateBlankGroupExpression(GetEvaluator(), posId, sample.Group,
                                                                              _strGroup);
                    if(blankGroup == null)
                    {
                        outputMatrix[posId].IsFlagged = true;

                        Logger.WriteCalculationLog(string.Format("Position {0} is flagged.", posIdText),
                                          AnalysisLoggerLevel.Detailed);
                        continue;
                    }
                    else
                        CalculateBlankValueByGroup(blankGroup.Value);
                }

                // Reached when CalculateBlankValueByGroup found no usable blank positions for this
                // position's group.
                if (_blankValue == null)
                {
                    outputMatrix[posId].IsFlagged = true;

                    Logger.WriteCalculationLog(string.Format("Position {0} is flagged.", posIdText),
                                          AnalysisLoggerLevel.Detailed);
                    continue;
                }

                // Same point calculation as for the blanks, so data-point indexes line up with
                // _blankValue entries.
                List<XYInputBase.DataPoint> currentPoint = (List<XYInputBase.DataPoint>)CalculateDatapointsForPositions(matrix, posId, posIdText);
                if (currentPoint.Count > 0)
                {
                    if (isMatrix1D)
                        outputMatrix[posId] = new Position1D<double>(Enumerable.Empty<double>());
                    else
                        outputMatrix[posId] = new Position2D<double>(Enumerable.Empty<Point2D<double>>());

                    for (int dp = 0; dp < currentPoint.Count; dp++)
                    {
                        XYInputBase.DataPoint point = currentPoint[dp];
                        // Where a point or its blank is missing or flagged, a flagged 1D point or
                        // empty 2D point is added so later indexes stay aligned.
                        if (point == null || dp >= _blankValue.Count || _blankValue[dp] == null || _blankValue[dp].IsFlagged || !_blankValue[dp].HasValue)
                        {
                            if (isMatrix1D)
                                outputMatrix[posId].Add(Point1D<double>.Flagged);
                            else
                                outputMatrix[posId].Add(Point2D<double>.Empty);
                        }
                        else if (point.IsUsed && !point.IsFlagged)
                        {
                            // Subtraction is done in decimal and cast back to double; for example
                            // Y 5.5 with blank 3.0 gives 2.5, and a 2D point keeps its X.
                            decimal correctedBlank = (decimal)point.Y - _blankValue[dp].Value;

                            if (isMatrix1D)
                                outputMatrix[posId].Add(new Point1D<double>((double)correctedBlank));
                            else
                                outputMatrix[posId].Add(new Point2D<double>(point.X, (double)correctedBlank));
                        }
                    }
                }
                else
                {
                    Logger.WriteCalculationLog(string.Format("Position {0} has no value.", posIdText),
                                          AnalysisLoggerLevel.Detailed);
                    outputMatrix[posId].IsFlagged = true;
                }
            }

            // Restores excluded results and positions into the output from the input matrix,
            // choosing the 1D or 2D overload by the input's type.
            if (isMatrix1D)
                outputMatrix = MatrixHelper.AddExcludedResults((Matrix1D<double>)outputMatrix, (Matrix1D<double>)matrix, GetExcludedResults(), GetExcludedPosition());
            else
                outputMatrix = MatrixHelper.AddExcludedResults((Matrix2D<double>)outputMatrix, (Matrix2D<double>)matrix, GetExcludedResults(), GetExcludedPosition());

            return (outputMatrix);
        }

        /// <summary>
        /// Settings are valid only if they are of the XY blank correction settings type.
        /// </summary>
        protected override bool ValidateTransformSettings()
        {
            return (ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYBlankCorrection>());
        }
    }
}
