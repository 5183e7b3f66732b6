/*
 * Base for transforms that reduce each position of an input matrix to a set of X/Y points and
 * build an interactive 2D chart explaining the result. Execute runs PerformPrivate, which by
 * default passes only the first input matrix to the subclass's GetCalculatedMatrix, and then
 * gathers report content. While calculating, a subclass reads points through
 * CalculateDataPointsForPosition and records chart series, annotations and descriptions with the
 * Add helpers. These go into lists shared by the whole instance, and each item starts hidden.
 * GetAnalysisControl later makes the first tag's items visible and wraps everything in one chart
 * whose axes follow the X and Y axis data settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal abstract class XYInputBase<T> : TransformBase where T : XYBase
    {
        /// <summary>
        /// Marker and line colours picked by GetColor for each PointType.
        /// </summary>
        private static readonly string InputPointsColor = "Red";
        private static readonly string CalculatedPointColor = "Blue";
        private static readonly string UnusedPointColor = "Gray";
        protected static readonly string UnusedSeriesAnnotationName = "Excluded";

        /// <summary>
        /// Filled by the Add helpers during calculation and read by GetAnalysisControl. Items are
        /// only ever added here, never removed.
        /// </summary>
        private readonly List<ChartTypeDataSeries> _dataSeries;
        private readonly List<ChartTypeDataAnnotation> _dataAnnotations;
        private readonly List<ChartTypeContent> _descriptions;

        protected T TransformSettings { get; }
        protected string XAxisUnits { get; }
        protected string YAxisUnits { get; }
        protected XYReductionAxisDataType XAxisData => TransformSettings.XAxisData;
        protected XYReductionAxisDataType YAxisData => TransformSettings.YAxisData;

        /// <summary>
        /// ToList makes every output matrix get computed before GetReportContent runs, so the
        /// series, annotations and descriptions added during calculation exist when report content
        /// is built. The custom flag label map is always returned empty.
        /// </summary>
        protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            customFlagLabels = new Dictionary<string, string>();
            var outputMatrices = PerformPrivate(inputMatrices).ToList();
            reportContent = GetReportContent();
            return outputMatrices;
        }

        protected abstract IMatrix<double> GetCalculatedMatrix(IMatrix<double> input);

        /// <summary>
        /// The default uses only the first input matrix, so the input list must not be empty.
        /// Overrides can produce several outputs.
        /// </summary>
        protected virtual IEnumerable<IMatrix<double>> PerformPrivate(IReadOnlyList<IMatrix<double>> inputMatrices)
        {
            return new List<IMatrix<double>> { GetCalculatedMatrix(inputMatrices[0]) };
        }

        protected virtual bool ValidateTransformSettings(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// A flagged input position stops processing only when FlagCascade is set, and then the
        /// output position is flagged too. When FlagCascade is off, a flagged position goes on to
        /// the point check and can still return true.
        /// </summary>
        protected bool CheckPositionNotFlaggedAndHasPoints(IPosition input, IPosition output)
        {
            if (input.IsFlagged() && FlagCascade)
            {
                output.IsFlagged = true;
                CurrentLog.Write("Position is flagged", CalculationLogLevel.Detailed);
                return false;
            }

            if (!input.HasPoints)
            {
                CurrentLog.Write("Position has no points", CalculationLogLevel.Detailed);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Filtering on IsUsed drops points that GetDataPointFromPoint1D/2D marked as excluded. The
        /// logged total is position.NumPoints, which also counts points without a value, so for
        /// example "3 of 5" can mean that two points were empty rather than excluded. Passing false
        /// returns every valued point, excluded ones included.
        /// </summary>
        protected virtual List<XYDataPoint> CalculateDataPointsForPosition(IPosition position, int zInputMatrixIndex, int zPositionIndex, bool excludeFlaggedAndOutOfRange = true)
        {
            var dataPoints = GetDataPointsForPosition(position, zInputMatrixIndex, zPositionIndex);
            var pointsInRange = dataPoints.Where(point => point.IsUsed).ToList();

            CurrentLog.Write($"{pointsInRange.Count} of {position.NumPoints} points in range retrieved", CalculationLogLevel.Detailed);

            return excludeFlaggedAndOutOfRange ? pointsInRange : dataPoints;
        }

        /// <summary>
        /// Only 1D and 2D double positions are handled. Any other position type throws
        /// NotSupportedException.
        /// </summary>
        protected List<XYDataPoint> GetDataPointsForPosition(IPosition position, int zInputMatrixIndex, int zPositionIndex)
        {
            IEnumerable<XYDataPoint> dataPoints;
            switch (position)
            {
                case Position1D<double> position1D:
                    dataPoints = GetDataPoints(position1D, zInputMatrixIndex, zPositionIndex);
                    break;
                case Position2D<double> position2D:
                    dataPoints = GetDataPoints(position2D, zInputMatrixIndex, zPositionIndex);
                    break;
                default:
                    throw new NotSupportedException($"The position type {position.GetType()} is not supported.");
            }

            return dataPoints.ToList();
        }

        /// <summary>
        /// Points without a value are skipped, but the loop index still advances, so the 1-based
        /// indexes can have gaps. If only points 0 and 2 have values, the indexes are 1 and 3.
        /// </summary>
        private IEnumerable<XYDataPoint> GetDataPoints(Position1D<double> position, int zInputMatrixIndex, int zPositionIndex)
        {
            for (var i = 0; i < position.Count; i++)
            {
                if (position[i].HasValue)
                {
                    yield return GetDataPointFromPoint1D(position[i], zInputMatrixIndex, zPositionIndex, i);
                }
            }
        }

        private IEnumerable<XYDataPoint> GetDataPoints(Position2D<double> position, int zInputMatrixIndex, int zPositionIndex)
        {
            for (var i = 0; i < position.Count; i++)
            {
                if (position[i].HasValue)
                {
                    yield return GetDataPointFromPoint2D(position[i], zInputMatrixIndex, zPositionIndex, i);
                }
            }
        }

        private XYDataPoint GetDataPointFromPoint1D(Point1D<double> point, int zInputMatrixIndex, int zPositionIndex, int zPointIndex)
        {
            // A 1D point has a single value. It is used for an axis only when that axis is set to
            // Y, and an axis set to X or Index gets the 1-based index instead. For value 4.2 at
            // zPointIndex 2 with XAxisData Index and YAxisData Y, the result is (3, 4.2).
            var zHumanReadablePointIndex = zPointIndex + 1;
            var x = XAxisData == XYReductionAxisDataType.Y ? point.Value : zHumanReadablePointIndex;
            var y = YAxisData == XYReductionAxisDataType.Y ? point.Value : zHumanReadablePointIndex;
            // Looks for an entry in the transform's FlaggedData list. This is separate from the
            // flag stored on the point itself.
            var zIsFlagged = IsFlagged(zInputMatrixIndex, zPositionIndex, zPointIndex);
            // The inclusion value is false only when the point carries its own flag and
            // FlaggedData has no matching entry for it.
            var zIsIncluded = !point.IsFlagged || zIsFlagged;

            return new XYDataPoint(zHumanReadablePointIndex, x, y, zIsIncluded, zIsFlagged);
        }

        private XYDataPoint GetDataPointFromPoint2D(Point2D<double> point, int zInputMatrixIndex, int zPositionIndex, int zPointIndex)
        {
            var zHumanReadablePointIndex = zPointIndex + 1;
            // An X setting takes point.X, a Y setting takes point.Y, and an Index setting takes
            // the 1-based index. This applies to each axis separately.
            var x = XAxisData == XYReductionAxisDataType.X ? point.X : XAxisData == XYReductionAxisDataType.Y ? point.Y : zHumanReadablePointIndex;
            var y = YAxisData == XYReductionAxisDataType.X ? point.X : YAxisData == XYReductionAxisDataType.Y ? point.Y : zHumanReadablePointIndex;
            var zIsFlagged = IsFlagged(zInputMatrixIndex, zPositionIndex, zPointIndex);
            // && binds tighter than ||, so a point without its own flag is always included. A
            // point with its own flag is included only when FlaggedData also lists it and both
            // coordinates are finite.
            var zIsIncluded = zIsFlagged && HasSignificantData(point) || !point.IsFlagged;

            return new XYDataPoint(zHumanReadablePointIndex, x, y, zIsIncluded, zIsFlagged);
        }

        private bool HasSignificantData(Point2D<double> point)
        {
            return IsSignificant(point.X) && IsSignificant(point.Y);
        }

        private bool IsSignificant(double d)
        {
            return !Double.IsInfinity(d) && !Double.IsNaN(d);
        }

        /// <summary>
        /// Matches only point-level entries (not whole-position flags) in the current layout
        /// container. The search is a linear scan per point, so the cost grows with points times
        /// flagged entries.
        /// </summary>
        private bool IsFlagged(int zInputMatrixIndex, int zPositionIndex, int zPointIndex)
        {
            return FlaggedData.Any(d => !d.IsPosition && d.Container == ZLayoutContainerIndex && d.Matrix == zInputMatrixIndex && d.Position == zPositionIndex && d.Point == zPointIndex);
        }

        /// <summary>
        /// Defers to the subclass hook, which accepts any settings unless it is overridden.
        /// </summary>
        protected override bool ValidateSettings(out string errorMessage)
        {
            return ValidateTransformSettings(out errorMessage);
        }

        private List<ChartTypeDataSeries> AnalysisControlSeries => _dataSeries;
        private List<ChartTypeDataAnnotation> AnalysisControlAnnotations => _dataAnnotations;

        /// <summary>
        /// Returns null when no series were added. All items are created hidden. Only the series
        /// and annotations whose Tags equal the first series' tag are shown, and every other tag
        /// stays hidden in the chart.
        /// </summary>
        protected AnalysisControl GetAnalysisControl(string id, string name, string tagKey = "Position", bool isMinMaxRangeSeriesVisible = true)
        {
            if (AnalysisControlSeries.Count == 0)
            {
                return null;
            }

            var tag = AnalysisControlSeries.First().Tags;
            AnalysisControlSeries.Where(x => x.Tags == tag).ToList().ForEach(x => x.Hidden = false);
            AnalysisControlAnnotations.Where(x => x.Tags == tag).ToList().ForEach(x => x.Hidden = false);

            return CreateAnalysisControl(id, name, AnalysisControlAnnotations, AnalysisControlSeries, tagKey, isMinMaxRangeSeriesVisible);
        }

        /// <summary>
        /// Every series and annotation is passed in, including the hidden ones. The legend is off
        /// and tag selection is none.
        /// </summary>
        private AnalysisControl CreateAnalysisControl(string id, string title, List<ChartTypeDataAnnotation> dataAnnotations, List<ChartTypeDataSeries> dataSeries, string tagKey = "Position", bool isMinMaxRangeSeriesVisible = true)
        {
            var chart = new ChartType
            {
                Id = id,
                Type = ChartTypeType.Sci2DChart,
                Title = title,
                LegendShow = false,
                Axis = new[] { CreateXAxis(), CreateYAxis() },
                Data = new ChartTypeData
                {
                    Annotation = dataAnnotations.ToArray(),
                    Series = dataSeries.ToArray(),
                },
                TagSelection = TagSelection.None,
                YAxisPosition = YAxisAlignment.Left,
                TagKey = tagKey,
            };

            // The Description array is left unset when no descriptions were added.
            if (_descriptions.Count > 0)
            {
                chart.Description = _descriptions.ToArray();
            }

            // The dashed aqua kinetic subset selector is turned on only when min/max range series
            // are meant to be visible.
            if (isMinMaxRangeSeriesVisible)
            {
                chart.KineticSubsetSelection = true;
                chart.KineticSubsetSelectorColour = "Aqua";
                chart.KineticSubsetSelectorWidth = 5;
                chart.KineticSubsetSelectorDashType = DashTypes.Dash;
            }

            return new AnalysisControl { Chart = chart };
        }

        private ChartTypeAxis CreateXAxis()
        {
            return CreateAxis(ChartTypeAxisID.X, XAxisData);
        }

        private ChartTypeAxis CreateYAxis()
        {
            return CreateAxis(ChartTypeAxisID.Y, YAxisData);
        }

        private ChartTypeAxis CreateAxis(ChartTypeAxisID id, XYReductionAxisDataType type)
        {
            return new ChartTypeAxis
            {
                Id = id,
                Type = ChartTypeAxisType.Default,
                Title = GetAxisTitle(type),
                NumberType = GetAxisNumberType(type),
                NumberTypeSpecified = true,
                TimeKineticScaleType = GetAxisScale(type),
                TimeKineticScaleTypeSpecified = true,
            };
        }

        /// <summary>
        /// Any enum value other than Index, X or Y throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetAxisTitle(XYReductionAxisDataType type)
        {
            switch (type)
            {
                case XYReductionAxisDataType.Index:
                    return GetIndexTitle();
                case XYReductionAxisDataType.X:
                    return GetXAxisDataTitle();
                case XYReductionAxisDataType.Y:
                    return GetYAxisDataTitle();
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// The title comes from the measurement type of the first input matrix.
        /// </summary>
        private string GetIndexTitle()
        {
            var measurementType = InputMatrices.First().Type;
            return SupportedMeasurementsExtensions.GenerateIndexAxisTitle(measurementType);
        }

        /// <summary>
        /// Returns null when the first input has no axis 0.
        /// </summary>
        private string GetXAxisDataTitle()
        {
            var axis = InputMatrices.First().GetAxis(0);
            return axis?.GetTitle();
        }

        private string GetYAxisDataTitle()
        {
            // With more than one input, the Y-data title comes from axis 1 of the first output
            // matrix, so the output matrices must already exist.
            return (InputMatrices.Count > 1 ? OutputMatrices.First() : InputMatrices.First()).GetAxis(1).GetTitle();
        }

        /// <summary>
        /// An axis plots floats only when it shows X data and axis 0 of the first input is a time
        /// axis. Every other case uses integer numbers.
        /// </summary>
        private ChartTypeAxisNumberType GetAxisNumberType(XYReductionAxisDataType type)
        {
            return type == XYReductionAxisDataType.X
                ? InputMatrices.First().GetAxis(0).Type == AxisType.Time ? ChartTypeAxisNumberType.Float : ChartTypeAxisNumberType.Integer
                : ChartTypeAxisNumberType.Integer;
        }

        /// <summary>
        /// Only an axis showing X data takes the first input's time scale. Other axes are linear.
        /// </summary>
        private TimeKineticScaleType GetAxisScale(XYReductionAxisDataType type)
        {
            return type == XYReductionAxisDataType.X
                ? InputMatrices.First().TimeScale
                : TimeKineticScaleType.Linear;
        }

        /// <summary>
        /// Units are shown only for X data, formatted with a leading space and parentheses. Units
        /// "s" give " (s)", and missing or empty units give "".
        /// </summary>
        private string GetAxisUnits(XYReductionAxisDataType type)
        {
            return type == XYReductionAxisDataType.X
                ? GetUnitsForXDataType()
                : "";
        }

        private string GetUnitsForXDataType()
        {
            var xAxisUnits = InputMatrices[0].GetAxis(0)?.Units;

            if (!string.IsNullOrEmpty(xAxisUnits))
            {
                return $" ({xAxisUnits})";
            }

            return "";
        }

        /// <summary>
        /// A null point is ignored. The annotation stays hidden until GetAnalysisControl shows its
        /// tag.
        /// </summary>
        protected void AddAnnotation(XYDataPoint position, string tag, string text, PointType pointType)
        {
            if (position == null)
            {
                return;
            }

            _dataAnnotations.Add(
                new ChartTypeDataAnnotation
                {
                    X = position.X,
                    Y = position.Y,
                    Tags = tag,
                    Text = text,
                    FontWeight = SciChartFontWeight.Bold,
                    Foreground = GetColor(pointType),
                    VerticalAnchorPoint = SciChartVerticalAnchorPoint.Bottom,
                    Hidden = true
                });
        }

        /// <summary>
        /// A line needs at least two points, so shorter lists add nothing. Markers are turned off
        /// so only the line is drawn.
        /// </summary>
        protected void AddLine(IReadOnlyList<XYDataPoint> dataPoints, string tag, PointType pointType, int zSeriesNum)
        {
            if (dataPoints.Count < 2)
            {
                return;
            }

            var appearance = GetAppearance(pointType);
            appearance.Marker = Marker.None;
            appearance.MarkerSpecified = true;

            var dataSeries = new ChartTypeDataSeries
            {
                Name = ChartHelpers.GenerateSeriesName(pointType, zSeriesNum + 1, 1),
                Type = ChartTypeDataSeriesType.Line,
                Tags = tag,
                Hidden = true,
                HiddenSpecified = true,
                Point = dataPoints.Select(
                    point => new ChartTypeDataSeriesPoint
                    {
                        X = point.X,
                        Y = point.Y,
                    }).ToArray(),
                Appearance = appearance
            };

            _dataSeries.Add(dataSeries);
        }

        /// <summary>
        /// Draws guide lines from the calculated point down to the lowest Y and across to the
        /// lowest X of dataPoints, so dataPoints must be non-empty. For data with X from 1 to 5 and
        /// Y from 2 to 10, a point at (3,7) gets the lines (3,7)-(3,2) and (3,7)-(1,7).
        /// </summary>
        protected void AddTwoLineFromPoint(IReadOnlyList<XYDataPoint> dataPoints, XYDataPoint calcPoint, string position, string annotationText)
        {
            var yMin = dataPoints.Min(x => x.Y);
            var xMin = dataPoints.Min(x => x.X);
            var line1Points = new List<XYDataPoint>
            {
                new XYDataPoint(calcPoint.Index, calcPoint.X, calcPoint.Y),
                new XYDataPoint(calcPoint.Index, calcPoint.X, yMin),
            };
            var line2Points = new List<XYDataPoint>
            {
                new XYDataPoint(calcPoint.Index, calcPoint.X, calcPoint.Y),
                new XYDataPoint(calcPoint.Index, xMin, calcPoint.Y),
            };

            // The position id is the tag for both lines and the annotation. Its 0-based number
            // becomes the series number.
            var zPositionIndex = GetPositionById(position);
            AddLine(line1Points, position, PointType.Calculated, zPositionIndex);
            AddLine(line2Points, position, PointType.Calculated, zPositionIndex);

            AddAnnotation(calcPoint, position, annotationText, PointType.Calculated);
        }

        /// <summary>
        /// An empty list adds no series. Used points are named like Input series but keep the gray
        /// appearance. Only Input series allow flagging and write flag states. Matrix and container
        /// indexes are stored 1-based.
        /// </summary>
        protected void AddSeriesForPosition(IReadOnlyList<XYDataPoint> dataPoints, string tag, PointType pointType, int zSeriesNum, int zMatrixIndex)
        {
            if (dataPoints.Count == 0)
            {
                return;
            }

            var dataSeries = new ChartTypeDataSeries
            {
                AllowFlagging = pointType == PointType.Input,
                AllowFlaggingSpecified = true,
                Name = ChartHelpers.GenerateSeriesName(pointType == PointType.Used ? PointType.Input : pointType, zSeriesNum + 1, 1),
                Type = ChartTypeDataSeriesType.Point,
                Tags = tag,
                Hidden = true,
                HiddenSpecified = true,
                MatrixIndex = zMatrixIndex + 1,
                MatrixIndexSpecified = true,
                ContainerIndex = ZContainerIndex + 1,
                ContainerIndexSpecified = true,
                Point = dataPoints.Select(
                    point => new ChartTypeDataSeriesPoint
                    {
                        X = point.X,
                        Y = point.Y,
                        PointIndex = point.Index,
                        PointIndexSpecified = true,
                        Flagged = point.IsFlagged,
                        FlaggedSpecified = pointType == PointType.Input
                    }).ToArray(),
                Appearance = GetAppearance(pointType)
            };

            _dataSeries.Add(dataSeries);
        }

        /// <summary>
        /// Named as a Calculated series but drawn with Input colours. Every point is marked flagged
        /// and flagging is disabled.
        /// </summary>
        protected void AddSeriesForFlaggedPoints(List<XYDataPoint> dataPoints, string tag, int zSeriesNum)
        {
            if (dataPoints.Count == 0)
            {
                return;
            }

            var dataSeries = new ChartTypeDataSeries
            {
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Name = ChartHelpers.GenerateSeriesName(PointType.Calculated, zSeriesNum + 1, 1),
                Type = ChartTypeDataSeriesType.Point,
                Tags = tag,
                Hidden = true,
                HiddenSpecified = true,
                Point = dataPoints.Select(
                    point => new ChartTypeDataSeriesPoint
                    {
                        X = point.X,
                        Y = point.Y,
                        PointIndex = point.Index,
                        PointIndexSpecified = true,
                        Flagged = true,
                        FlaggedSpecified = true,
                    }).ToArray(),
                Appearance = GetAppearance(PointType.Input)
            };

            _dataSeries.Add(dataSeries);
        }

        /// <summary>
        /// Wraps plain text in a report with a single text element. Descriptions are attached to
        /// the chart tagged, not hidden.
        /// </summary>
        protected void AddDescription(string tag, string text)
        {
            var chartTypeContent = new ChartTypeContent
            {
                Tag = tag,
                Report = new Report
                {
                    Items = new BaseReportElement[]
                    {
                        new ReportText
                        {
                            Id = "Text1",
                            Text = new[] { text }
                        }
                    }
                }
            };

            _descriptions.Add(chartTypeContent);
        }

        protected void AddDescription(string tag, Report report)
        {
            var chartTypeContent = new ChartTypeContent
            {
                Tag = tag,
                Report = report
            };

            _descriptions.Add(chartTypeContent);
        }

        /// <summary>
        /// The series name joins the series type with Min or Max, so one minimum and one maximum
        /// line can be told apart per series number. Y is NaN because only X places a vertical
        /// line. A null value adds the series without any point.
        /// </summary>
        protected void AddXMovableAxis(string tag, double? value, int zSeriesNum, bool isMin = true)
        {
            var type = ChartTypeDataSeriesType.VerticalLine;
            var dataSeries = new ChartTypeDataSeries
            {
                Name = ChartHelpers.GenerateSeriesName(string.Format($"{type}{(isMin ? "Min" : "Max")}"), zSeriesNum + 1, 1),
                Type = type,
                Tags = tag,
                Hidden = true,
                HiddenSpecified = true
            };

            if (value.HasValue)
            {
                dataSeries.Point = new[]
                {
                    new ChartTypeDataSeriesPoint
                    {
                        X = value.Value,
                        Y = double.NaN
                    }
                };
            }

            _dataSeries.Add(dataSeries);
        }

        /// <summary>
        /// Used points have their connecting line turned off so they appear as markers only.
        /// </summary>
        private static ChartTypeDataSeriesAppearance GetAppearance(PointType pointType)
        {
            var appearance = new ChartTypeDataSeriesAppearance
            {
                MarkerColour = GetColor(pointType),
                LineColour = GetColor(pointType),
            };

            if (pointType == PointType.Used)
            {
                appearance.LineShow = false;
                appearance.LineShowSpecified = true;
            }

            return appearance;
        }

        /// <summary>
        /// Used maps to the gray colour. Any other type returns null, leaving the colour unset.
        /// </summary>
        private static string GetColor(PointType pointType)
        {
            switch (pointType)
            {
                case PointType.Input:
                    return InputPointsColor;
                case PointType.Calculated:
                    return CalculatedPointColor;
                case PointType.Used:
                    return UnusedPointColor;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Converts a position id into a 0-based position number within the layout's width and
        /// height.
        /// </summary>
        protected int GetPositionById(string posId)
        {
            return PositionHelpers.ToPositionNum(posId, LayoutDetails.Width, LayoutDetails.Height) - 1;
        }

        /// <summary>
        /// Lists the axis data settings, one entry per axis.
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            yield return $"X Axis: {XAxisData}";
            yield return $"Y Axis: {YAxisData}";
        }
    }
}
