/*
 * Reduces the first input matrix to a new x,y matrix through the derived class's
 * GetCalculatedMatrix, and gathers chart series, annotations and descriptions for the report along
 * the way. Perform calls PerformPrivate, which checks the matrix count and type, then loads the
 * settings object and runs the derived ValidateTransformSettings. If the settings fail, the result
 * is a flagged copy of the first input. While calculating, the derived class extracts points per
 * position with CalculateDatapointsForPositions, which evaluates XMin/XMax and marks out-of-range
 * or flag-excluded points as unused. The chart helpers append to lists shared by the whole
 * instance, and GetAnalysisControl later wraps them into one line chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Data.Pmc;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.Data.Helpers;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    /// <summary>
    /// Reduces a thermal melt or linear ramp matrix to a new x,y matrix
    /// </summary>
    public abstract class XYInputBase : TransformBase
    {
        /// <summary>
        /// One chart point. Index is the 1-based slot in the position, and X/Y are chosen from the
        /// point by the axis settings. IsUsed is cleared by range or flag exclusion, and IsFlagged
        /// records a match in FlaggedData.
        /// </summary>
        protected class DataPoint
        {
            public DataPoint(int index, double x, double y, bool isUsed = true, bool isFlagged = false)
            {
                Index = index;
                X = x;
                Y = y;
                IsUsed = isUsed;
                IsFlagged = isFlagged;
            }
            public int Index { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public bool IsUsed { get; set; }

            public bool IsFlagged { get; set; }
        }

        /// <summary>
        /// These three lists are only ever appended to in this class, so content accumulates over
        /// every position the instance processes. They are read only when a chart is built.
        /// </summary>
        private readonly List<ChartTypeDataSeries> _dataSeries = new List<ChartTypeDataSeries>();
        private readonly List<ChartTypeDataAnnotation> _dataAnnotations = new List<ChartTypeDataAnnotation>();
        private readonly List<ChartTypeContent> _descriptions = new List<ChartTypeContent>();

        /// <summary>
        /// These colours are handed out by GetColor: Input to red, Calculated to blue, Removed to
        /// gray.
        /// </summary>
        private static readonly String InputPointsColor = "Red";
        private static readonly String CalculatedPointColor = "Blue";
        private static readonly String UnusedpointColor = "Gray";
        protected static readonly String UnusedSeriesAnotationName = "Excluded";

        /// <summary>
        /// Held as dynamic because Settings.Item is a different type per transform, so members are
        /// bound at run time. It stays null until ValidateSettings runs, and reading XAxisData,
        /// YAxisData or XMin before then fails at run time.
        /// </summary>
        private dynamic _reductionSettings;

        protected abstract bool ValidateTransformSettings();

        protected abstract IMatrix<double> GetCalculatedMatrix(object matrix);

        protected XYInputBase(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        /// <summary>
        /// Performs the transform on the collection of matrices
        /// </summary>
        public override IEnumerable<IMatrix<double>> Perform(IEnumerable<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            Logger.WriteCalculationLog(string.Format("Evaluating {0} transform.", GetType().Name),
                AnalysisLoggerLevel.Summary);

            // Always returned empty by this class.
            customFlagLabels = new Dictionary<string, string>();

            // ToList forces the whole lazy calculation, including any chart data it gathers, to
            // run before report content is requested.
            var result = PerformPrivate(inputMatrices).ToList();

            reportContent = GetReportContent();

            Logger.WriteCalculationLog(string.Format("Evaluation of {0} transform finished.", GetType().Name),
                AnalysisLoggerLevel.Summary);

            return result;
        }

        protected object ReductionSettings
        {
            get { return _reductionSettings; }
        }

        /// <summary>
        /// The reduction to allow as the X axis for each batch of data points
        /// </summary>
        protected XYReductionAxisDataType XAxisData
        {
            // Follows the serializer's Specified pattern: when no X axis is set in the settings,
            // it defaults to AssayType, which gives point indexes on X.
            get { return _reductionSettings.XAxisDataSpecified ? _reductionSettings.XAxisData : XYReductionAxisDataType.AssayType; }
        }

        /// <summary>
        /// The reduction to allow as the Y axis for each batch of data points
        /// </summary>
        protected XYReductionAxisDataType YAxisData
        {
            // When no Y axis is set in the settings, it defaults to Value, so the default pairing
            // plots index against value.
            get { return _reductionSettings.YAxisDataSpecified ? _reductionSettings.YAxisData : XYReductionAxisDataType.Value; }
        }

        /// <summary>
        /// Each holds the range evaluated for the most recent position. Every call to
        /// CalculateDatapointsForPositions overwrites them, and null means that side of the range
        /// is unbounded.
        /// </summary>
        protected double? XMin { get; set; }
        protected double? XMax { get; set; }

        protected virtual IEnumerable<IMatrix<double>> PerformPrivate(IEnumerable<IMatrix<double>> inputMatrices)
        {
            // Only input[0] is ever transformed. Any further matrices take part only in
            // ValidateMatrixCountAndType and the axis title choice.
            var input = inputMatrices.ToList();

            if (!ValidateMatrixCountAndType(input))
                return Enumerable.Empty<IMatrix<double>>();

            // A settings failure still yields one output matrix, a flagged copy of the first
            // input, whereas a count or type failure yields none.
            if (!ValidateSettings())
                return new List<IMatrix<double>> { GetFlaggedMatrix(input[0]) };

            // XMin and XMax are probed by reflection because some settings types do not declare
            // them. A missing property is logged as an empty value.
            Logger.WriteCalculationLog(string.Format("Transform settings: XAxis={0}, YAxis={1}, XMin={2}, XMax={3}.", XAxisData, YAxisData,
                _reductionSettings.GetType().GetProperty("XMin") != null ? _reductionSettings.XMin : null,
                _reductionSettings.GetType().GetProperty("XMax") != null ? _reductionSettings.XMax : null), AnalysisLoggerLevel.Summary);

            return new List<IMatrix<double>> { GetCalculatedMatrix(input[0]) };
        }

        /// <summary>
        /// The parameter is dynamic so that the MatrixHelper overload is picked at run time from
        /// the concrete matrix type.
        /// </summary>
        protected virtual IMatrix<double> GetFlaggedMatrix(dynamic matrix)
        {
            return MatrixHelper.GetFlaggedMatrix(matrix);
        }

        protected bool CheckPositionNotFlaggedAndHasPoints(dynamic position, dynamic outPosition, string positionName)
        {
            // The flag is checked first and is the only case copied to the output position. A
            // position with no points just returns false and leaves the output unflagged.
            if (position.IsFlagged)
            {
                outPosition.IsFlagged = true;
                Logger.WriteCalculationLog(string.Format("Position {0} is flagged.", positionName), AnalysisLoggerLevel.Detailed);
                return false;
            }

            if (!position.HasPoints)
            {
                Logger.WriteCalculationLog(string.Format("Position {0} has no points.", positionName),
                    AnalysisLoggerLevel.Detailed);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses EvaluatorProvider to calculate the output of a position
        /// </summary>
        protected List<DataPoint> CalculateDatapointsForPositions(dynamic matrix, int zpositionIndex, string position, bool exludeFlaggedAndOutOfRange = true)
        {
            // The evaluator's position is 1-based, so index 0 becomes 1. It is set before the
            // XMin/XMax expressions below are evaluated.
            EvaluatorProvider.EvaluationContextPosition = zpositionIndex + 1;
            // XMin and XMax must be assigned before GetDataPointsForPosition, because it reads
            // them to clear IsUsed on out-of-range points.
            XMin = GetMinX(zpositionIndex, position);
            XMax = GetMaxX(zpositionIndex, position);

            List<DataPoint> allPoints = GetDataPointsForPosition(matrix, zpositionIndex);
            var usedPoints = allPoints.Where(point => point.IsUsed).ToList();

            // The logged total is matrix[zpositionIndex].Count, which counts every slot including
            // those without a value. So "3 of 10" may include slots that never became points.
            if (!string.IsNullOrEmpty(position))
                Logger.WriteCalculationLog(
                    string.Format("Position {0}, {1} of {2} in range XMin: {3} and XMax: {4}.", position,
                        usedPoints.Count, matrix[zpositionIndex].Count, XMin?.ToString() ?? "NoValue", XMax?.ToString() ?? "NoValue"),
                    AnalysisLoggerLevel.Detailed);

            // For example, if 10 points exist and 3 fall outside XMin..XMax, the default returns 7
            // points. Passing false returns all 10, with IsUsed showing which were excluded.
            return exludeFlaggedAndOutOfRange
                ? usedPoints
                : allPoints;
        }

        private double? GetMinX(int positionIndex, string posName)
        {
            // Null is returned, meaning no lower bound, when the settings lack XMin, when XMin is
            // empty, when there is no evaluator, or when evaluation fails. Each failure path
            // writes its own error lines.
            if (_reductionSettings.GetType().GetProperty("XMin") != null && !string.IsNullOrEmpty(_reductionSettings.XMin))
            {
                var evaluator = GetEvaluator();
                if (evaluator == null)
                {
                    WriteToErrorAndCalculationLog(string.Format("{0} transform require Evaluator.", GetType().Name), posName, positionIndex);
                    WriteToErrorAndCalculationLog(string.Format("Unable to evaluate XMin expression for {0} position.", posName), posName, positionIndex);
                    WriteToErrorAndCalculationLog(string.Format("XMin value for {0} position is not specified.", posName), posName, positionIndex);
                    return null;
                }

                double value;
                // EvaluateSafe reports failure by returning a non-empty message. An empty or null
                // return means value holds the result.
                if (!string.IsNullOrEmpty(evaluator.EvaluateSafe(_reductionSettings.XMin as string, out value)))
                {
                    WriteToErrorAndCalculationLog(string.Format("Unable to evaluate XMin expression for {0} position.", posName), posName, positionIndex);
                    WriteToErrorAndCalculationLog(string.Format("XMin value for {0} position is not specified.", posName), posName, positionIndex);
                    return null;
                }

                return value;
            }
        
            return null;
        }

        private double? GetMaxX(int positionIndex, string posName)
        {
            // Mirrors GetMinX for the upper bound, with the same null results and the same
            // logging.
            if (_reductionSettings.GetType().GetProperty("XMax") != null && !string.IsNullOrEmpty(_reductionSettings.XMax))
            {
                var evaluator = GetEvaluator();
                if (evaluator == null)
                {
                    WriteToErrorAndCalculationLog(string.Format("{0} transform require Evaluator.", GetType().Name), posName, positionIndex);
                    WriteToErrorAndCalculationLog(string.Format("Unable to evaluate XMax expression for {0} position.", posName), posName, positionIndex);
                    WriteToErrorAndCalculationLog(string.Format("XMax value for {0} position is not specified.", posName), posName, positionIndex);
                    return null;
                }

                double value;
                if (!string.IsNullOrEmpty(evaluator.EvaluateSafe(_reductionSettings.XMax as string, out value)))
                {
                    WriteToErrorAndCalculationLog(string.Format("Unable to evaluate XMax expression for {0} position.", posName), posName, positionIndex);
                    WriteToErrorAndCalculationLog(string.Format("XMax value for {0} position is not specified.", posName), posName, positionIndex);
                    return null;
                }

                return value;
            }
                
            return null;
        }

        /// <summary>
        /// Matrices that are neither Matrix1D nor Matrix2D yield an empty list.
        /// </summary>
        private List<DataPoint> GetDataPointsForPosition(IMatrix<double> matrix, int zPositionIndex)
        {
            var result = new List<DataPoint>();

            if (matrix is Matrix1D<double>)
            {
                var position = (matrix as Matrix1D<double>)[zPositionIndex];

                result.AddRange(GetDataPoints(position, zPositionIndex));
            }
            if (matrix is Matrix2D<double>)
            {
                var position = (matrix as Matrix2D<double>)[zPositionIndex];

                result.AddRange(GetDataPoints(position, zPositionIndex));
            }

            // Both bounds are inclusive, and range checks only ever clear IsUsed, so flag-based
            // exclusion is kept. With XMin 2 and XMax 5, points at X 1 and X 6 become unused, and
            // X 2 through 5 keep their prior state.
            if (XMin.HasValue)
                result.ForEach(point =>
                {
                    if (point.X < XMin.Value)
                        point.IsUsed = false;
                });
            if (XMax.HasValue)
                result.ForEach(point =>
                {
                    if (point.X > XMax.Value)
                        point.IsUsed = false;
                });

            return result;
        }

        private IEnumerable<DataPoint> GetDataPoints(Position1D<double> position, int positionIndex)
        {
            // pointIndex advances over empty slots too, so indexes stay tied to the original
            // slots. If values sit in slots 0 and 2, the points get Index 1 and 3.
            int pointIndex = 0;
            foreach (var point in position)
            {
                if (point.HasValue)
                    yield return GetDataPointFromPoint1D(point, pointIndex, positionIndex);
                pointIndex++;
            }
        }

        private IEnumerable<DataPoint> GetDataPoints(Position2D<double> position, int positionIndex)
        {
            int pointIndex = 0;
            foreach (var point in position)
            {
                if (point.HasValue)
                    yield return GetDataPointFromPoint2D(point, pointIndex, positionIndex);
                pointIndex++;
            }
        }

        /// <summary>
        /// For 1D data, X and Y take the point value when their axis is Value. Otherwise they take
        /// the 1-based index, so AssayType and CyclesPerMinute both give the index. Despite their
        /// names, min holds X and max holds Y.
        /// </summary>
        private DataPoint GetDataPointFromPoint1D(Point1D<double> point, int pointIndex, int positionIndex)
        {
            var index = pointIndex + 1;
            var min = XAxisData == XYReductionAxisDataType.Value
                ? point.Value
                : index;

            var max = YAxisData == XYReductionAxisDataType.Value
                ? point.Value
                : index;

            // FlaggedData uses 0-based indexes, hence index - 1. A match must also be on this
            // container, input matrix and position, and must not be a whole-position flag.
            var flagged = FlaggedData.Any(d => !d.IsPositionFlagged
                && d.Container == ContainerIndex 
                && d.Matrix == InputMatrixIndex 
                && d.Position == positionIndex
                && d.Index == index - 1);

            // A point without its own flag is always used. A point with its own flag is used only
            // when FlaggedData also lists it, so a point flagged on the point but absent from
            // FlaggedData is excluded.
            var isUsed = point.IsFlagged && flagged || !point.IsFlagged;

            return new DataPoint(index, min, max, isUsed, flagged);
        }

        /// <summary>
        /// For 2D data, the CyclesPerMinute axis takes point.X, the Value axis takes point.Y, and
        /// any other axis takes the 1-based index. The flag rules are the same as for 1D.
        /// </summary>
        private DataPoint GetDataPointFromPoint2D(Point2D<double> point, int pointIndex, int positionIndex)
        {
            var index = pointIndex + 1;
            var min = XAxisData == XYReductionAxisDataType.CyclesPerMinute
                ? point.X
                : (XAxisData == XYReductionAxisDataType.Value
                    ? point.Y
                    : index);

            var max = YAxisData == XYReductionAxisDataType.CyclesPerMinute
                ? point.X
                : (YAxisData == XYReductionAxisDataType.Value
                    ? point.Y
                    : index);


            var flagged = FlaggedData.Any(d => !d.IsPositionFlagged 
                && d.Container == ContainerIndex 
                && d.Matrix == InputMatrixIndex 
                && d.Position == positionIndex
                && d.Index == index - 1);

            var isUsed = point.IsFlagged && flagged || !point.IsFlagged;

            return new DataPoint(index, min, max, isUsed, flagged);
        }

        protected bool ValidateSettings()
        {
            // This is the only place _reductionSettings is assigned, so it must run before any
            // code that reads the axis properties or XMin/XMax.
            _reductionSettings = Transform.Settings.Item;
            return ValidateTransformSettings();
        }

        /// <summary>
        /// Gets data series collection for the position
        /// </summary>
        protected List<ChartTypeDataSeries> AnalysisControlSeries
        {
            get { return _dataSeries; }
        }

        /// <summary>
        /// Gets data annotations collection for the position
        /// </summary>
        protected List<ChartTypeDataAnnotation> AnalysisControlAnnotations
        {
            get { return _dataAnnotations; }
        }

        protected AnalysisControl GetAnalysisControl(string id, string name, string tagKey = "Position", bool isMinMaxRangeSeriesVisible = true)
        {
            // Returns null when no series were added, so callers get no chart for a position that
            // produced nothing.
            if (!AnalysisControlSeries.Any())
                return null;

            // Only entries whose Tags equal the first series' tag become visible. Every other
            // series and annotation is still passed to the chart, but hidden.
            var tags = AnalysisControlSeries.First().Tags;

            AnalysisControlSeries.Where(x => x.Tags == tags).ToList().ForEach(x => x.Hidden = false);
            AnalysisControlAnnotations.Where(x => x.Tags == tags).ToList().ForEach(x => x.Hidden = false);

            return CreateAnalysisControl(id, name, AnalysisControlAnnotations, AnalysisControlSeries, tagKey, isMinMaxRangeSeriesVisible);
        }

        /// <summary>
        /// Creates analysis control in component with specified type
        /// </summary>
        /// <param name="id">Unique id of control</param>
        /// <param name="title">Title of control</param>
        /// <param name="dataAnnotations">Chart annotations</param>
        /// <param name="dataSeries">Chart data series</param>
        /// <param name="isMinMaxRangeSeriesVisible">Is visible min max range series</param>
        /// <returns>An instance of AnalysisControl type</returns>
        protected AnalysisControl CreateAnalysisControl(string id, string title, List<ChartTypeDataAnnotation> dataAnnotations, List<ChartTypeDataSeries> dataSeries, string tagKey = "Position", bool isMinMaxRangeSeriesVisible = true)
        {
            string xAxisTitle;
            string yAxisTitle;
            // Titles depend on XAxisData, YAxisData and the matrix info, and either may come back
            // null.
            GetAxesTitles(out xAxisTitle, out yAxisTitle);

            ChartType chart = new ChartType
            {
                Id = id,
                Type = ChartTypeType.Line,
                Title = title,
                LegendShow = false,
                TagSelection = TagSelection.Single,
                YAxisPosition = YAxisAlignment.Left,
                TagKey = tagKey,

                Axis = new[]
                {
                    new ChartTypeAxis
                    {
                        Id = ChartTypeAxisID.XAxis,
                        Type = ChartTypeAxisType.Numeric,
                        Title = xAxisTitle
                    },

                    new ChartTypeAxis
                    {
                        Id = ChartTypeAxisID.YAxis,
                        Type = ChartTypeAxisType.Numeric,
                        Title = yAxisTitle
                    }
                },

                Data = new ChartTypeData
                {
                    Annotation = dataAnnotations.ToArray(),
                    Series = dataSeries.ToArray()
                }
            };

            // Descriptions are shared by the instance, so every chart it creates gets all
            // descriptions added so far.
            if (_descriptions.Count > 0)
                chart.Description = _descriptions.ToArray();

            // Turns on the kinetic subset selector with a fixed style: an aqua dotted line of
            // width 5.
            if (isMinMaxRangeSeriesVisible)
            {
                chart.KineticSubsetSelection = true;
                chart.KineticSubsetSelectorColour = "Aqua";
                chart.KineticSubsetSelectorWidth = 5;
                chart.KineticSubsetSelectorDashType = DashTypes.Dot;
            }

            return new AnalysisControl
            {
                Chart = chart
            };
        }

        private void GetAxesTitles(out string xAxisTitle, out string yAxisTitle)
        {
            // The X axis of the output matrix supplies the CyclesPerMinute title.
            var tempXAxisTitle = OutputMatrixInfo.First().XAxisTitle;

            // With more than one input matrix, the value title comes from the output matrix.
            // Otherwise it comes from the single input.
            var tempYAxisTitle = InputMatrixInfo.Count > 1
                ? OutputMatrixInfo.First().YAxisTitle
                : InputMatrixInfo.First().YAxisTitle;

            xAxisTitle = null;
            yAxisTitle = null;

            // AssayType maps the input matrix type to Cycle, Scan Index or Distance, and any other
            // type leaves the title null. CyclesPerMinute uses the output X title, and Value uses
            // the value title.
            switch (XAxisData)
            {
                case XYReductionAxisDataType.AssayType:
                    if (InputMatrixInfo.First().Type == assayMatrixType.Amplification)
                        xAxisTitle = "Cycle";
                    if (InputMatrixInfo.First().Type == assayMatrixType.MeltCurve)
                        xAxisTitle = "Scan Index";
                    if (InputMatrixInfo.First().Type == assayMatrixType.LinearRamp)
                        xAxisTitle = "Distance";
                    break;
                case XYReductionAxisDataType.CyclesPerMinute:
                    xAxisTitle = tempXAxisTitle;
                    break;
                case XYReductionAxisDataType.Value:
                    xAxisTitle = tempYAxisTitle;
                    break;
            }

            // The same mapping applies to Y. The early returns end the method exactly as break
            // would, since nothing follows the switch.
            switch (YAxisData)
            {
                case XYReductionAxisDataType.AssayType:
                    if (InputMatrixInfo.First().Type == assayMatrixType.Amplification)
                        yAxisTitle = "Cycle";
                    if (InputMatrixInfo.First().Type == assayMatrixType.MeltCurve)
                        yAxisTitle = "Scan Index";
                    if (InputMatrixInfo.First().Type == assayMatrixType.LinearRamp)
                    {
                        yAxisTitle = "Distance";
                        return;
                    }
                    break;
                case XYReductionAxisDataType.CyclesPerMinute:
                    yAxisTitle = tempXAxisTitle;
                    return;
                case XYReductionAxisDataType.Value:
                    yAxisTitle = tempYAxisTitle;
                    break;
            }
        }

        /// <summary>
        /// Adds annotation to collection
        /// </summary>
        /// <param name="position">Data point</param>
        /// <param name="tag">Name of the association position</param>
        /// <param name="text">Text to show</param>
        /// <param name="pointType">Type of point</param>
        protected void AddAnnotation(DataPoint position, string tag, string text, PointType pointType)
        {
            // A null point is skipped, so callers can pass a failed calculation result directly.
            if (position == null)
                return;

            // Added hidden. GetAnalysisControl unhides it only if its tag matches the first
            // series' tag.
            _dataAnnotations.Add(new ChartTypeDataAnnotation
            {
                X = position.X,
                Y = position.Y,
                Tags = tag,
                Text = text,
                FontWeight = SciChartFontWeight.Bold,
                Foreground = GetColor(pointType),
                VerticalAnchorPoint = SciChartVerticalAnchorPoint.Top,
                Hidden = true,
            });
        }

        /// <summary>
        /// Adds lines through the point
        /// </summary>
        /// <param name="tag">Name of the association position</param>
        /// <param name="pointType">Type of point</param>
        protected void AddLine(List<DataPoint> dataPoints, string tag, PointType pointType, int zSeriesNum)
        {
            // A line needs at least two points, and shorter lists are dropped silently.
            if (dataPoints.Count < 2)
                return;

            // The colour comes from pointType, and markers are switched off so only the line
            // shows.
            var appearance = GetAppearence(pointType);
            appearance.Marker = Marker.None;
            appearance.MarkerSpecified = true;

            var series = new ChartTypeDataSeries
            {
                Name = ChartHelpers.GenerateSeriesName(pointType, zSeriesNum + 1),
                Type = ChartTypeDataSeriesType.Line,
                Tags = tag,
                Hidden = true,
                HiddenSpecified = true,
                Point = dataPoints.Select(point => new ChartTypeDataSeriesPoint { X = point.X, Y = point.Y }).ToArray(),
                Appearance = appearance
            };

            _dataSeries.Add(series);
        }

        /// <summary>
        /// Adds two x,y lines from selected x,y points
        /// </summary>
        protected void AddTwoLineFromPoint(List<DataPoint> dataPoints, DataPoint calcPoint, string position, string annotationText)
        {
            // dataPoints must be non-empty, because Enumerable.Min throws on an empty sequence.
            var minY = dataPoints.Min(x => x.Y);
            var minX = dataPoints.Min(x => x.X);

            // These build drop lines from the calculated point to the lowest Y and the lowest X of
            // the data. For calcPoint (4,10), minY 0 and minX 1, the lines are (4,10)-(4,0) and
            // (4,10)-(1,10).
            var xTemp = new List<DataPoint>
            {
                new DataPoint(calcPoint.Index, calcPoint.X, calcPoint.Y),
                new DataPoint(calcPoint.Index, calcPoint.X, minY)
            };

            var yTemp = new List<DataPoint>
            {
                new DataPoint(calcPoint.Index, calcPoint.X, calcPoint.Y),
                new DataPoint(calcPoint.Index, minX, calcPoint.Y)
            };

            // The position id is turned into a 0-based number, which AddLine adds one back to when
            // naming the series.
            var number = GetPositionById(position, LayoutDetails.Width);
            
            AddLine(xTemp, position, PointType.Calculated, number);
            AddLine(yTemp, position, PointType.Calculated, number);
            AddAnnotation(calcPoint, position, annotationText, PointType.Calculated);
        }

        /// <summary>
        /// Adds points series for position
        /// </summary>
        protected void AddSeriesForPosition(List<DataPoint> dataPoints, string tag, PointType pointType, int zSeriesNum, int zMatrixIndex = 0)
        {
            // An empty list adds nothing.
            if (!dataPoints.Any())
                return;

            // Only Input series allow flagging and emit flag states. Removed points are named as
            // Input series but drawn gray without a line.
            var series = new ChartTypeDataSeries
            {
                AllowFlagging = pointType == PointType.Input,
                AllowFlaggingSpecified = true,
                Name = ChartHelpers.GenerateSeriesName(pointType == PointType.Removed ? PointType.Input : pointType, zSeriesNum + 1, zMatrixIndex + 1),
                Type = ChartTypeDataSeriesType.Scatter,
                Tags = tag,
                Hidden = true,
                HiddenSpecified = true,
                Point = dataPoints.Select(point => new ChartTypeDataSeriesPoint { X = point.X, Y = point.Y, Flagged = point.IsFlagged, FlaggedSpecified = pointType == PointType.Input }).ToArray()
            };

            series.Appearance = GetAppearence(pointType);

            _dataSeries.Add(series);
        }

        /// <summary>
        /// Adds points series for position
        /// </summary>
        protected void AddSeriesForPositionReadOnly(List<DataPoint> dataPoints, string tag, int zSeriesNum, int zMatrixIndex = 0)
        {
            if (!dataPoints.Any())
                return;

            // Named as a Calculated series but coloured like input points. A flag state is written
            // only for points that are flagged, and flagging is never allowed.
            var series = new ChartTypeDataSeries
            {
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Name = ChartHelpers.GenerateSeriesName(PointType.Calculated, zSeriesNum + 1, zMatrixIndex + 1),
                Type = ChartTypeDataSeriesType.Scatter,
                Tags = tag,
                Hidden = true,
                HiddenSpecified = true,
                Point = dataPoints.Select(point => new ChartTypeDataSeriesPoint { X = point.X, Y = point.Y, Flagged = point.IsFlagged, FlaggedSpecified = point.IsFlagged }).ToArray()
            };

            series.Appearance = GetAppearence(PointType.Input);

            _dataSeries.Add(series);
        }

        /// <summary>
        /// Adds description
        /// </summary>
        protected void AddDescription(string tag, string text)
        {
            // Wraps plain text in a one-element report whose text item always has Id "Text1".
            _descriptions.Add(new ChartTypeContent
            {
                Tag = tag,
                Report = new Report
                {
                    Items = new BaseReportElement[]
                    {
                        new ReportText
                        {
                            Id = "Text1",
                            Text = new [] { text }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Adds description
        /// </summary>
        protected void AddDescription(string tag, Report report)
        {
            _descriptions.Add(new ChartTypeContent
            {
                Tag = tag,
                Report = report
            });
        }

        /// <summary>
        /// Adds moveble Axis to chart
        /// </summary>
        /// <param name="tag">Settings name</param>
        protected void AddXMovableAxis(string tag, double? value, int zSeriesNum, bool isMin = true)
        {
            // A movable X axis series named with a Min or Max suffix. Only X matters, so Y is NaN.
            // A null value adds the series with no point.
            const ChartTypeDataSeriesType seriesType = ChartTypeDataSeriesType.XMovableAxisX;

            var series = new ChartTypeDataSeries
            {
                Name = ChartHelpers.GenerateSeriesName(String.Format("{0}{1}", seriesType, isMin ? "Min" : "Max"), zSeriesNum + 1),
                Type = seriesType,
                Tags = tag,
                Hidden = true,
                HiddenSpecified = true
            };

            if (value != null)
                series.Point = new[] { new ChartTypeDataSeriesPoint { X = value.Value, Y = double.NaN } };

            _dataSeries.Add(series);
        }

        private static ChartTypeDataSeriesAppearance GetAppearence(PointType pointType)
        {
            var appearance = new ChartTypeDataSeriesAppearance
            {
                MarkerColour = GetColor(pointType),
                LineColour = GetColor(pointType),
            };
            // Removed points are shown as markers only, with the connecting line switched off.
            if (pointType == PointType.Removed)
            {
                appearance.LineShow = false;
                appearance.LineShowSpecified = true;
            }
            
            return appearance;
        }

        /// <summary>
        /// Any point type without a case here gets a null colour.
        /// </summary>
        private static string GetColor(PointType pointType)
        {
            switch (pointType)
            {
                case PointType.Input:
                    return InputPointsColor;
                case PointType.Calculated:
                    return CalculatedPointColor;
                case PointType.Removed:
                    return UnusedpointColor;
            }
            return null;
        }

        public int GetPositionById(string posId, int cols)
        {
            // The result is one less than ToPositionNum's value. The name generators add one back,
            // so series names carry ToPositionNum's own number.
            return posId.ToPositionNum(LayoutDetails.Width, LayoutDetails.Height) - 1;
        }
    }
}
