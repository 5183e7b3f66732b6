/*
 * Holds the outcome of a curve fit for display and reporting: the fit object, the replicate and
 * averaged data points, per-row X values and endpoint groups, and a set of fit-line points
 * spanning the data. Each public constructor sets success and, where given, errorMessage. The two
 * that take matrices share a private constructor that records the inputs, finds the plotted X
 * range from the sorted replicate points and builds the line over it. The list-based constructors
 * hold only fit points; there pointsOnly is true and the matrix, per-row and plate fields keep
 * their defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayRun;

namespace AssayPlugIns.Analysis
{
    public class MantaFitResult
    {

        /// <summary>
        /// Ends of the X range the fit line is drawn over. CalculateLeftMostAndRightMostPoints sets
        /// them, and the interpolated constructor can widen them to cover interpolated values; the
        /// points-only constructor leaves them at 0.
        /// </summary>
        public readonly double x1;
        public readonly double x2;

        /// <summary>
        /// Fit's Y values at x1 and x2 as first picked, computed with CalculateYIgnorePolationCode.
        /// </summary>
        public readonly double y1;
        public readonly double y2;
        public readonly List<FitPoint> dataPointsRepsList;
        public readonly List<FitPoint> dataPointsAverageList;
        /// <summary>
        /// Output of MantaFit.CreateFitLineDataPoints over x1..x2; stays null in the points-only
        /// constructor.
        /// </summary>
        public readonly IEnumerable<XElement> linePoints;
        public readonly MantaFit mantaFit;
        public readonly bool fittedToAverage;
        public readonly int calibratorType;
        public readonly double[] xValuesAll;
        public readonly ResultEndpointGroup[] yValuesAll;

        /// <summary>
        /// These four arrays are assigned only by the success constructor that takes back-fit
        /// arguments; every other constructor leaves them null.
        /// </summary>
        public readonly ResultEndpointGroup[] yValuesAllBackFit;
        public readonly ResultEndpointGroup[] yValuesAllBackFitRecovery;
        public readonly ResultEndpointGroup[] yValuesAllBackFitAverageRecovery;
        public readonly ResultEndpoint[] standardErrorYValues;
        public readonly bool areAllGroupsOfTypeSinglet;
        public readonly bool success;
        public readonly string errorMessage;
        public readonly bool pointsOnly;
        public readonly FitPoint[] interpolatedValues;

        /// <summary>
        /// Success path: runs the shared private constructor, then records the back-fit and
        /// standard error arrays and marks success.
        /// </summary>
        public MantaFitResult(Matrix inputMatrix, Matrix outputMatrix, bool isXAxisLog, bool fittedToAverage, IOrderedEnumerable<FitPoint> dataPointsRepsSorted, List<FitPoint> dataPointsAverageList,
            List<FitPoint> dataPointsRepsList, MantaFit mantaFit, int calibratorType, double[] xValuesAll, ResultEndpointGroup[] yValuesAll, ResultEndpointGroup[] yValuesAllBackFit,
            ResultEndpointGroup[] yValuesAllBackFitRecovery, ResultEndpointGroup[] yValuesAllBackFitAverageRecovery,
            ResultEndpoint[] standardErrorYValue, 
            bool areAllGroupsOfTypeSinglet, List<PointOnCurve> pointsOnCurve, int plateNumWithStandardOn)
                : this(inputMatrix, outputMatrix, isXAxisLog, fittedToAverage, dataPointsRepsSorted, dataPointsAverageList, dataPointsRepsList, mantaFit, calibratorType, xValuesAll, yValuesAll, areAllGroupsOfTypeSinglet, pointsOnCurve, plateNumWithStandardOn)
        {
            success = true;

            this.yValuesAllBackFit = yValuesAllBackFit;
            this.yValuesAllBackFitRecovery = yValuesAllBackFitRecovery;
            this.yValuesAllBackFitAverageRecovery = yValuesAllBackFitAverageRecovery;
            standardErrorYValues = standardErrorYValue;
        }

        public readonly Matrix inputMatrix;
        public readonly Matrix outputMatrix;

        /// <summary>
        /// Formats the X value at row with the output matrix's number options, or with
        /// double.ToString when no output matrix was given; row must be a valid index into
        /// xValuesAll.
        /// </summary>
        public string GetXValuesAllForRow(int row)
        {
            double x = xValuesAll[row];

            if (outputMatrix != null)
            {
                return NumberFormattingHelpers.Format(x, outputMatrix.NumberFormattingOptions);
            }
            return x.ToString();
        }

        public ResultEndpoint? GetStandardErrorYValuesForRow(int row)
        {
            // Null whenever the result came from a constructor that does not set standard errors,
            // so callers get null rather than an exception.
            if (standardErrorYValues == null)
                return null;


            return standardErrorYValues[row];
        }
        /// <summary>
        /// Shared by the success and error constructors, so x1..y2 and linePoints are computed the
        /// same way whether or not the fit succeeded.
        /// </summary>
        private MantaFitResult(Matrix inputMatrix, Matrix outputMatrix, bool isXAxisLog, bool fittedToAverage, IOrderedEnumerable<FitPoint> dataPointsRepsSorted, List<FitPoint> dataPointsAverageList, List<FitPoint> dataPointsRepsList, MantaFit mantaFit, int calibratorType, double[] xValuesAll, ResultEndpointGroup[] yValuesAll, bool areAllGroupsOfTypeSinglet, List<PointOnCurve> pointsOnCurve, int plateNumWithStandardOn)
        {
            this.inputMatrix = inputMatrix;
            this.outputMatrix = outputMatrix;
            pointsOnly = false;
            // isXAxisLog is passed as the exclude flag, so on a log axis points with X at or below
            // zero are skipped when picking the ends.
            CalculateLeftMostAndRightMostPoints(mantaFit, dataPointsRepsSorted, isXAxisLog, out x1, out y1, out x2, out y2);

            // Must follow the range calculation, since the line is built between the x1 and x2 it
            // produces.
            linePoints = mantaFit.CreateFitLineDataPoints(x1, x2, isXAxisLog, 0);
            this.fittedToAverage = fittedToAverage;
            this.dataPointsRepsList = dataPointsRepsList;
            this.dataPointsAverageList = dataPointsAverageList;
            this.mantaFit = mantaFit;
            this.calibratorType = calibratorType;
            this.xValuesAll = xValuesAll;
            this.yValuesAll = yValuesAll;
            this.areAllGroupsOfTypeSinglet = areAllGroupsOfTypeSinglet;
            this.pointsOnCurve = pointsOnCurve;
            this.plateNumWithStandardOn = plateNumWithStandardOn;
        }

        /// <summary>
        /// True only when plateNumWithStandardOn is -1; any other value, including 0, gives false.
        /// </summary>
        public bool IsFitFromAverageAcrossPlates { get { return plateNumWithStandardOn == -1; } }

        /// <summary>
        /// Error path: same shared setup as the success constructor, but stores the message and
        /// leaves the back-fit arrays null.
        /// </summary>
        public MantaFitResult(Matrix inputMatrix, Matrix outputMatrix, bool isXAxisLog, bool fittedToAverage, IOrderedEnumerable<FitPoint> dataPointsRepsSorted, List<FitPoint> dataPointsAverageList, List<FitPoint> dataPointsRepsList, MantaFit mantaFit, int calibratorType, double[] xValuesAll, ResultEndpointGroup[] yValuesAll, string errorMessage, bool areAllGroupsOfTypeSinglet,  List<PointOnCurve> pointsOnCurve, int plateNumWithStandardOn)
            : this(inputMatrix, outputMatrix, isXAxisLog, fittedToAverage, dataPointsRepsSorted, dataPointsAverageList, dataPointsRepsList, mantaFit, calibratorType, xValuesAll, yValuesAll, areAllGroupsOfTypeSinglet, pointsOnCurve, plateNumWithStandardOn)
        {
            this.errorMessage = errorMessage;
            success = false;
        }

        /// <summary>
        /// Takes the first and last points in the given order (only those with X &gt; 0 when
        /// excludeNegOrZero is set) as the line ends and evaluates the fit at each. First and Last
        /// throw InvalidOperationException when the sequence, or its positive-X subset, is empty.
        /// </summary>
        private static void CalculateLeftMostAndRightMostPoints(MantaFit mantaFit, IOrderedEnumerable<FitPoint> dataPointsRepsSorted, bool excludeNegOrZero, out double x1, out double y1, out double x2, out double y2)
        {
            FitPoint firstPoint, lastPoint;
            if (excludeNegOrZero)
            {
                firstPoint = dataPointsRepsSorted.First(point => point.X > 0);
                lastPoint = dataPointsRepsSorted.Last(point => point.X > 0);
            }
            else
            {
                firstPoint = dataPointsRepsSorted.First();
                lastPoint = dataPointsRepsSorted.Last();
            }
            x1 = firstPoint.X;
            x2 = lastPoint.X;
            y1 = mantaFit.CalculateYIgnorePolationCode(x1);
            y2 = mantaFit.CalculateYIgnorePolationCode(x2);
        }

        /// <summary>
        /// Points-only result: keeps just the points, fit and message with success false; ranges,
        /// line points and matrices stay unset.
        /// </summary>
        public MantaFitResult(List<FitPoint> fitPoints, MantaFit mantaFit, string errorMessage)
        {
            pointsOnly = true;
            this.errorMessage = errorMessage;
            success = false;
            dataPointsRepsList = fitPoints;
            this.mantaFit = mantaFit;
        }

        /// <summary>
        /// Chains to the points-only constructor with an empty message, then sets success to true
        /// and builds a fit line.
        /// </summary>
        public MantaFitResult(bool isXAxisLog, List<FitPoint> fitPoints, FitPoint[] interpolatedValues, MantaFit mantaFit)
            : this(fitPoints, mantaFit, "")
        {
            success = true;
            this.interpolatedValues = interpolatedValues;
            // The points are sorted by X ascending here, so x1 starts as the smallest X and x2 as
            // the largest.
            CalculateLeftMostAndRightMostPoints(mantaFit, fitPoints.OrderBy(point => point.X), isXAxisLog, out x1, out y1, out x2, out y2);

            // Widens the range so the line also covers interpolated values: with data X from 1 to
            // 100 and interpolated X from 0.5 to 80, x1 becomes 0.5 and x2 stays 100. An empty
            // non-null array makes Min throw.
            if (interpolatedValues != null)
            {
                var totalX = interpolatedValues.Select(p => p.X);
                var interMinX = totalX.Min();
                var interMaxX = totalX.Max();
                if (interMinX < x1)
                {
                    x1 = interMinX;
                }

                if (interMaxX > x2)
                {
                    x2 = interMaxX;
                }

            }
            linePoints = mantaFit.CreateFitLineDataPoints(x1, x2, isXAxisLog, 0);
        }

        public readonly int plateNumWithStandardOn;

        ///<remarks> Both are single not duplicate AND not single duplicate pair, used for CV/Summary table</remarks>
        public readonly List<PointOnCurve> pointsOnCurve;

        /// <summary>
        /// Pairs a fit point with the group type and group number it belongs to.
        /// </summary>
        public class PointOnCurve
        {
            public readonly int groupType;
            public readonly int groupNumber;
            public readonly FitPoint fitPoint;
            public PointOnCurve(int groupType, int groupNumber, FitPoint fitPoint)
            {
                this.groupType = groupType;
                this.groupNumber = groupNumber;
                this.fitPoint = fitPoint;
            }

            /// <summary>
            /// 1 when the sample's value could not be worked out on its plate (no number on the curve), else 0.
            /// </summary>
            public int IsInErrorAtPlateLevel()
            {
                return double.IsNaN(fitPoint.X) || double.IsNaN(fitPoint.Y) ? 1 : 0;
            }
        }
    }
}
