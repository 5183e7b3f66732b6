/*
 * Flags outliers in XY data for each layout position by fitting a straight line to each sliding
 * window of consecutive usable points and marking any point whose prediction deviates from its Y
 * by at least a percentage threshold. ValidateTransformSettings reads the window size and
 * threshold into fields, which GetCalculatedMatrix then uses. GetCalculatedMatrix copies the input
 * matrix and walks the windows from GetSequentialAdjacentDataSets, which is built on GetNextItems.
 * It fits each window with LinearRegression, rewrites flagged points in the copy, and passes the
 * split point lists to AddDataToAnalysisControl for display. Points flagged in one window are left
 * out of later windows, because windows are produced lazily while flagging happens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Data.ConfidenceLimits;
using NormeRex.CurveFits.Data.Curves;
using NormeRex.CurveFits.Data.Curves.Response.Interfaces;
using NormeRex.CurveFits.Data.Curves.Response.ItemProperties;
using NormeRex.CurveFits.Data.LogTransform;
using NormeRex.CurveFits.Data.Parameters;
using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.OutputLogs;
using NormeRex.CurveFits.OutputLogs.Dependencies;
using NormeRex.Data;
using NormeRex.Data.CurveFits.ConfidenceLimits;
using NormeRex.Data.CurveFits.Curves;
using NormeRex.Data.CurveFits.Curves.Response;
using NormeRex.Data.CurveFits.Curves.Response.ItemProperties;
using NormeRex.Data.CurveFits.Parameters;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYOutlierRemoval : XYInputBase
    {
        /// <summary>
        /// Percentage error at or above which a point is flagged; used when the setting is empty or
        /// does not parse.
        /// </summary>
        private const double ThresholdDefault = 15;
        /// <summary>
        /// Window size used when the setting is absent or below 2, the fewest points a line fit can
        /// take.
        /// </summary>
        private const int NumRegressionPointsDefault = 3;

        /// <summary>
        /// Both fields stay zero until ValidateTransformSettings runs, so it must come before
        /// GetCalculatedMatrix.
        /// </summary>
        private int _numRegressionPoint;

        private double _threshold;

        public XYOutlierRemoval(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails) { }

        protected override IMatrix<double> GetCalculatedMatrix(dynamic matrix)
        {
            // The result starts as an empty matrix shaped like the input and receives a full copy
            // of its values, so only the copy gets flags and the input keeps its values.
            var theClone = MatrixHelper.GetEmptyMatrix(matrix);
            bool isOneDimensional = theClone is Matrix1D<double>;
            if (isOneDimensional)
            {
                Matrix1D<double> cloneMatrix = theClone as Matrix1D<double>;
                Matrix1D<double> originalMatrix = matrix as Matrix1D<double>;
                MatrixHelper.CopyValuesFromMatrix(cloneMatrix, originalMatrix, Enumerable.Range(0, originalMatrix.Count));
            }
            else
            {
                Matrix2D<double> cloneMatrix = theClone as Matrix2D<double>;
                Matrix2D<double> originalMatrix = matrix as Matrix2D<double>;
                MatrixHelper.CopyValuesFromMatrix(cloneMatrix, originalMatrix, Enumerable.Range(0, originalMatrix.Count));
            }
            

            foreach (int position in GetAllUsedPosition().ToList())
            {
                // Positions are zero-based here but one-based for the layout id.
                string positionId = LayoutDetails.GetPositionId((uint)(position + 1));
                if (!CheckPositionNotFlaggedAndHasPoints(matrix[position], theClone[position], positionId))
                    continue;

                /*
                 * Calculate list of points from data.
                 */
                List<DataPoint> myDataPoints = CalculateDatapointsForPositions(matrix, position, positionId, false);
                // Points already excluded (IsUsed false) are kept apart: they are never tested and
                // are only drawn as unused.
                List<DataPoint> flaggedDataPoints = myDataPoints.Where(point => !point.IsUsed).ToList();
                List<DataPoint> notFlaggedDataPoints = myDataPoints.Where(point => point.IsUsed).ToList();

                // store flagged position
                List<int> flagged = new List<int>();

                // for every set of points we need to evaluate
                foreach (List<DataPoint> dataPoints in GetSequentialAdjacentDataSets(notFlaggedDataPoints, _numRegressionPoint))
                {
                    /*
                     * Perform regression
                     */
                    Tuple<double, double> mVal = LinearRegression(dataPoints);
                    // A window whose fit fails is skipped, so it flags none of its points.
                    if (mVal == null)
                        continue;

                    double m = mVal.Item1;
                    double c = mVal.Item2;
                    
                    // loop through list of points
                    foreach (DataPoint point in dataPoints)
                    {
                        double predictedvalue = m * point.X + c;
                        // Error is the prediction as a percentage of Y, less 100, taken absolute;
                        // e.g. predicted 11.5 with Y 10 gives 115 - 100 = 15, which meets the
                        // default threshold of 15. A Y of zero gives an infinite error, which is
                        // flagged, unless the prediction is also zero; that gives NaN, which never
                        // compares as at or above the threshold.
                        double percentageError = Math.Abs(((predictedvalue / point.Y * 100) - 100));
                        if (percentageError >= _threshold)
                        {
                            // Marking the point makes GetNextItems skip it, so later windows,
                            // which are still being generated, are fitted without it.
                            point.IsFlagged  = true;
                            // DataPoint.Index is one-based, so it is shifted to the zero-based
                            // slot in the position's series.
                            flagged.Add(point.Index-1);
                        }
                    }
                }

                // flag outliers
                foreach (var index in flagged)
                {
                    if (isOneDimensional)
                    {
                        // Points are rebuilt with the flag argument true, keeping their values.
                        theClone[position][index] = new Point1D<double>(theClone[position][index].Value, true);
                    }
                    else
                    {
                        theClone[position][index] = new Point2D<double>(theClone[position][index].X, theClone[position][index].Y, true);
                    }
                }
                Logger.WriteCalculationLog(String.Format("Position {0}, {1} outliers flagged.", positionId, flagged.Count), Logger.AnalysisLoggerLevel.Summary);


                AddDataToAnalysisControl(notFlaggedDataPoints, flaggedDataPoints, positionId, position, flagged);
            }


            if (isOneDimensional)
            {
                // Excluded results and positions from the input are merged into the result after
                // flagging.
                theClone = MatrixHelper.AddExcludedResults((Matrix1D<double>)theClone, (Matrix1D<double>)matrix, GetExcludedResults(), GetExcludedPosition());
            }
            else
            {
                theClone = MatrixHelper.AddExcludedResults((Matrix2D<double>)theClone, (Matrix2D<double>)matrix, GetExcludedResults(), GetExcludedPosition());
            }

            // return new data
            return theClone;
        }


        /// <summary>
        /// Yields up to numItems points from startIndex onward, skipping any that are flagged or
        /// not used, so a window can reach past skipped points; it yields fewer when the list runs
        /// out.
        /// </summary>
        private IEnumerable<DataPoint> GetNextItems(List<DataPoint> dataPoints, int startIndex, int numItems)
        {
            int index = 0;
            int returned = 0;

            for (index = 0; startIndex + index < dataPoints.Count && returned != numItems; index++)
            {
                if (dataPoints[startIndex + index].IsFlagged == false && dataPoints[startIndex + index].IsUsed)
                {
                    returned++;
                    yield return dataPoints[startIndex + index];
                }
            }
        }

        private IEnumerable<List<DataPoint>> GetSequentialAdjacentDataSets(List<DataPoint> dataPoints, int numRegressionPoints)
        {
            int count = dataPoints.Count;
            // Number of window starts: with 5 points and a window of 3, the starts are 0, 1 and 2.
            // With fewer points than the window size the loop never runs and no windows are
            // produced.
            int lastItemStartPosition = count - numRegressionPoints + 1;

            // start at beginning of list and get first numRegressionPoints
            // next start at second item in list and get [numRegressionPoints]
            for (int index = 0; index < lastItemStartPosition; index++)
            {
                // ToList forces the window now; since the caller flags points between windows,
                // each window sees flags set by earlier ones.
                List<DataPoint> list = GetNextItems(dataPoints, index, numRegressionPoints).ToList();
                // check we have a valid list
                if (list.Count == _numRegressionPoint)
                {
                    yield return list;
                }
                else
                {
                    // A short window means too few usable points remain from this start, so later
                    // starts would also fall short and generation ends.
                    yield break;
                }
            }
        }



        /// <summary>
        /// Returns slope m and intercept c of a linear fit of the window's X and Y with no log
        /// transform, or null when the fit does not succeed.
        /// </summary>
        private Tuple<double, double> LinearRegression(List<DataPoint> dataPoints)
        {
            // fit the data using a linear regression 
            var fitResult = new LinearRegression(new CurveFitData(dataPoints.Select(point => new CurveFitData.CurveFitDataPoint(point.X, point.Y)))).Fit(LogType.None, LogType.None);

            if (fitResult.Success)
            {
                double m = fitResult.Fit.FitParameters.ByParameter("m").Value;
                double c = fitResult.Fit.FitParameters.ByParameter("c").Value;
                return new Tuple<double, double>(m, c);
            }
            else
            {
                // Callers skip the window when no fit is available.
                return null;
            }
        }

        protected override bool ValidateTransformSettings()
        {
            // When the settings are not of the outlier-removal type, validation fails and the
            // fields are not set.
            if (!this.ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemoval>())
                return false;
            _numRegressionPoint = GetNumRegressionPoints();
            _threshold = GetThreshold();
            return true;
        }



        private int GetNumRegressionPoints()
        {
            if (ReductionSettings.NumRegressionPointsSpecified)
            {
                if (ReductionSettings.NumRegressionPoints >= 2)
                {
                    return ReductionSettings.NumRegressionPoints;
                }
                else
                {
                    return NumRegressionPointsDefault;
                }
            }
            else
            {
                return NumRegressionPointsDefault;
            }
        }

        private double GetThreshold()
        {
            MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemoval theSettings = Transform.Settings.Item as MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemoval;
            double threshold;
            if (!String.IsNullOrEmpty(theSettings.Threshold))
            {
                // Double.TryParse uses the current culture, so the decimal separator in the
                // threshold text must follow it.
                if (!Double.TryParse(theSettings.Threshold, out threshold))
                {
                    threshold = ThresholdDefault;
                }
            }
            else
            {
                threshold = ThresholdDefault;
            }
            return threshold;
        }

        /// <summary>
        /// data holds the tested points and dataNotUsed holds the points excluded before the
        /// transform; zSeriesNum receives the position index.
        /// </summary>
        private void AddDataToAnalysisControl(List<DataPoint> data, List<DataPoint> dataNotUsed, string position, int zSeriesNum, List<int> flagged )
        {

            if (flagged.Count == 0)
                AddDescription(position, "No outliers detected.");
            else if (flagged.Count == 1)
                AddDescription(position, String.Format("{0} outlier removed.", flagged.Count));
            else
                AddDescription(position, String.Format("{0} outliers removed.", flagged.Count));


            // points not used
            AddSeriesForPosition(dataNotUsed, position, PointType.XYBoth, zSeriesNum, 0);
            // The annotation is anchored on the first unused point, or on null when there are
            // none.
            AddAnnotation(dataNotUsed.FirstOrDefault(), position, XYInputBase.UnusedSeriesAnotationName, PointType.XYBoth);


            // The tested points are split by the zero-based flagged index list into kept points,
            // drawn as movable, and outliers, drawn read-only.
            List<DataPoint> usedPoints = data.Where(p => flagged.Contains(p.Index - 1) == false).ToList();
            List<DataPoint> outliers = data.Where(p => flagged.Contains(p.Index - 1) == true).ToList();

            AddSeriesForPosition(usedPoints, position, PointType.XMovable, zSeriesNum, 0);
            AddAnnotation(usedPoints.FirstOrDefault(), position, flagged.Count > 0 ? "Outliers Removed" : "No outliers detected", PointType.XMovable);

            // draw points 
            AddSeriesForPositionReadOnly(outliers, position, zSeriesNum, 0);

            // x axis control
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            // One movable axis control is added at each of XMin and XMax, with the boolean
            // argument true for XMin and false for XMax.
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }


        public override AnalysisControl CreateAnalysisControl(string id)
        {
            // Builds the analysis control titled Outlier Removal, keyed by position.
            return GetAnalysisControl(id, "Outlier Removal", "Position", true);
        }



    }
}
