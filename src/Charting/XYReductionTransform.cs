/*
 * Reduces input matrices through a subclass's TransformMatrix and builds an interactive map chart
 * of the point data behind that reduction. Execute computes the output matrices through
 * SelectOutputMatrices before it gathers report content. Subclasses read points through
 * GetPointsInRange or GetAllPoints, which place each value on X and Y according to the axis
 * settings and mark it used or excluded from FlaggedData. The Add* methods fill three private
 * lists of series, annotations and text contents, and BuildAnalysisControl packages them into one
 * chart. Nothing shown clears those lists, so everything added during the transform's life ends up
 * in the chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.Analysis.Transforms;

namespace Charting
{
	/// <summary>
	/// TSettings supplies the XAxisData and YAxisData choices that decide which value goes on each
	/// chart axis.
	/// </summary>
	abstract class XYReductionTransform<TSettings> : NormeRex.Analysis.Transforms.TransformBase
		where TSettings : NormeRex.Data.Xml.XYBase
	{
		/// <summary>
		/// The as-cast leaves this null when the settings item is missing or is of another type,
		/// and XAxisDataType and YAxisDataType read straight through it.
		/// </summary>
		private readonly TSettings transformSettings;
		private readonly string xAxisUnits;
		private readonly string yAxisUnits;

		/// <summary>
		/// These three lists are filled only by the Add* methods and read only when the chart is
		/// built, so chart content accumulates across every position a subclass processes.
		/// </summary>
		private readonly List<ChartTypeDataSeries> dataSeries;
		private readonly List<ChartTypeDataAnnotation> dataAnnotations;
		private readonly List<ChartTypeContent> contents;

		protected XYReductionTransform(Transform transform, ITransformContext context)
			: base(transform, context)
		{
			transformSettings = transform.Settings?.Item as TSettings;
			// The units are those of the first input matrix's X and Y axes, shown with the values
			// in the chart texts.
			xAxisUnits = InputMatrix.GetAxis(0)?.Units;
			yAxisUnits = InputMatrix.GetAxis(1)?.Units;
			dataSeries = new List<ChartTypeDataSeries>();
			dataAnnotations = new List<ChartTypeDataAnnotation>();
			contents = new List<ChartTypeContent>();
		}

		/// <summary>
		/// The default SelectOutputMatrices calls this once, on the first input matrix only.
		/// </summary>
		protected abstract IMatrix<double> TransformMatrix(IMatrix<double> matrix);

		protected TSettings TransformSettings { get { return transformSettings; } }

		protected string XAxisUnits { get { return xAxisUnits; } }
		protected string YAxisUnits { get { return yAxisUnits; } }

		protected XYReductionAxisDataType XAxisDataType { get { return TransformSettings.XAxisData; } }
		protected XYReductionAxisDataType YAxisDataType { get { return TransformSettings.YAxisData; } }

		protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices,
			out IEnumerable<IReportContent> reportContent,
			out Dictionary<string, string> customFlagLabels)
		{
			// No custom flag labels are ever produced here.
			customFlagLabels = new Dictionary<string, string>();

			// ToList runs SelectOutputMatrices to completion, even if a subclass yields lazily,
			// before GetReportContent is called.
			var result = SelectOutputMatrices(inputMatrices).ToList();

			reportContent = GetReportContent();
			return result;
		}

		protected virtual IEnumerable<IMatrix<double>> SelectOutputMatrices(IReadOnlyList<IMatrix<double>> inputMatrices)
		{
			// Any further input matrices are ignored, and an empty input list throws.
			return new List<IMatrix<double>>() { TransformMatrix(inputMatrices[0]) };
		}

		/// <summary>
		/// By default every settings object is accepted, and ValidateSettings delegates to this
		/// method.
		/// </summary>
		protected virtual bool ValidateSettingsCore(out string errorMessage)
		{
			errorMessage = null;
			return true;
		}
		/// <summary>
		/// A flagged source is skipped only when FlagCascade is set, and in that case the flag is
		/// copied to the target position. Without the cascade a flagged position still goes on to
		/// the points check, and a position with no points is skipped. Each skip is logged.
		/// </summary>
		protected bool ShouldProcessPosition(IPosition sourcePosition, IPosition targetPosition)
		{
			if (sourcePosition.IsFlagged())
			{
				if (FlagCascade)
				{
					targetPosition.IsFlagged = true;

					CurrentLog.Write("Position is flagged");

					return false;
				}
			}

			if (!sourcePosition.HasPoints)
			{
				CurrentLog.Write("Position has no points");

				return false;
			}

			return true;
		}
		/// <summary>
		/// The log compares used points against position.NumPoints, which also counts points
		/// without values. For example, 10 points where 2 have no value and 1 is flagged and not
		/// excluded give 8 candidates and 7 used, logged as "7 of 10".
		/// </summary>
		protected virtual List<XYDataPoint> GetPointsInRange(IPosition position, int matrixIndex, int positionIndex, bool usedOnly = true)
		{
			var allPoints = GetAllPoints(position, matrixIndex, positionIndex);
			var usedPoints = allPoints.Where(p => p.IsUsed).ToList();

			CurrentLog.Write(string.Format("{0} of {1} points in range retrieved", usedPoints.Count, position.NumPoints));

			return usedOnly ? usedPoints : allPoints;
		}

		/// <summary>
		/// Only double-valued 1D and 2D positions are supported; any other position type throws
		/// NotSupportedException.
		/// </summary>
		protected List<XYDataPoint> GetAllPoints(IPosition position, int matrixIndex, int positionIndex)
		{
			IEnumerable<XYDataPoint> candidates;

			var p1d = position as Position1D<double>;
			if (p1d != null)
				candidates = EnumeratePoints(p1d, matrixIndex, positionIndex);
			else
			{
				var p2d = position as Position2D<double>;

				if (p2d != null)
					candidates = EnumeratePoints(p2d, matrixIndex, positionIndex);
				else
					throw new NotSupportedException(string.Format("The position type {0} is not supported.", position.GetType()));
			}

			return candidates.ToList();
		}

		/// <summary>
		/// Points without a value are skipped, but the loop index still advances, so each point
		/// keeps its positional index for the exclusion lookup and the 1-based point index.
		/// </summary>
		private IEnumerable<XYDataPoint> EnumeratePoints(Position1D<double> position, int matrixIndex, int positionIndex)
		{
			for (var i = 0; i < position.Count; ++i)
			{
				if(position[i].HasValue)
					yield return CreatePoint(position[i], matrixIndex, positionIndex, i);
			}
		}
		private IEnumerable<XYDataPoint> EnumeratePoints(Position2D<double> position, int matrixIndex, int positionIndex)
		{
			for (var i = 0; i < position.Count; ++i)
			{
				if (position[i].HasValue)
					yield return CreatePoint(position[i], matrixIndex, positionIndex, i);
			}
		}
		/// <summary>
		/// A 1D point holds a single value, so any axis set to YAxis gets that value and any other
		/// axis gets the 1-based index. For example, the third point with value 4.2, with X set to
		/// Value and Y set to YAxis, becomes (3, 4.2).
		/// </summary>
		private XYDataPoint CreatePoint(Point1D<double> point, int matrixIndex, int positionIndex, int pointIndex)
		{
			var index = pointIndex + 1;

			var x = XAxisDataType == XYReductionAxisDataType.YAxis ? point.Value : index;
			var y = YAxisDataType == XYReductionAxisDataType.YAxis ? point.Value : index;

			var isExcluded = IsExcludedPoint(matrixIndex, positionIndex, pointIndex);

			// The point counts as used when it is unflagged, or when FlaggedData lists it as
			// excluded, even if it is also flagged.
			var isUsed = isExcluded || !point.IsFlagged;
			
			return new XYDataPoint(index, x, y, isUsed, isExcluded);
		}

		private XYDataPoint CreatePoint(Point2D<double> point, int matrixIndex, int positionIndex, int pointIndex)
		{
			var index = pointIndex + 1;

			// XAxis maps to the point's X, YAxis to its Y, and any other choice to the 1-based
			// index; the same rule is applied to each chart axis independently.
			var x = XAxisDataType == XYReductionAxisDataType.XAxis ? point.X : XAxisDataType == XYReductionAxisDataType.YAxis ? point.Y : index;
			var y = YAxisDataType == XYReductionAxisDataType.XAxis ? point.X : YAxisDataType == XYReductionAxisDataType.YAxis ? point.Y : index;

			var isExcluded = IsExcludedPoint(matrixIndex, positionIndex, pointIndex);

			// An excluded point counts as used only when both of its coordinates are finite, while
			// an unflagged point always counts as used.
			var isUsed = (isExcluded && IsFinite(point)) || !point.IsFlagged;

			return new XYDataPoint(index, x, y, isUsed, isExcluded);
		}

		private bool IsFinite(Point2D<double> point)
		{
			return IsFinite(point.X) && IsFinite(point.Y);
		}

		private bool IsFinite(double value)
		{
			return !double.IsInfinity(value) && !double.IsNaN(value);
		}

		/// <summary>
		/// Only point-level entries count here, not whole-position entries, and all four of
		/// container, matrix, position and 0-based point index must match.
		/// </summary>
		private bool IsExcludedPoint(int matrixIndex, int positionIndex, int pointIndex)
		{
			return FlaggedData.Any(r => !r.IsPosition && r.Container == ZLayoutContainerIndex && r.Matrix == matrixIndex && r.Position == positionIndex && r.Point == pointIndex);
		}

		protected override bool ValidateSettings(out string errorMessage)
		{
			return ValidateSettingsCore(out errorMessage);
		}

		private List<ChartTypeDataSeries> DataSeries { get { return dataSeries; } }
		private List<ChartTypeDataAnnotation> DataAnnotations { get { return dataAnnotations; } }
		/// <summary>
		/// Returns null when no series were added. Only the series and annotations whose Tags
		/// string equals that of the first series added are unhidden; everything else stays hidden
		/// as it was created. The ToList calls are needed because ForEach is defined on List.
		/// </summary>
		protected AnalysisControl BuildAnalysisControl(string chartId, string title, string tagKey = "Position", bool kineticSubsetSelection = true)
		{
			if (DataSeries.Count == 0)
				return null;

			var tags = DataSeries.First().Tags;
			DataSeries.Where(s => s.Tags == tags).ToList().ForEach(s => s.Hidden = false);
			DataAnnotations.Where(a => a.Tags == tags).ToList().ForEach(a => a.Hidden = false);

			return CreateAnalysisControl(chartId, title, DataAnnotations, DataSeries, tagKey, kineticSubsetSelection);
		}

		/// <summary>
		/// Description is attached only when text contents exist. The kinetic subset selector, when
		/// enabled, is drawn as a dashed aqua line of width 5.
		/// </summary>
		private AnalysisControl CreateAnalysisControl(string chartId, string title, List<ChartTypeDataAnnotation> annotations, List<ChartTypeDataSeries> series, string tagKey = "Position", bool kineticSubsetSelection = true)
		{
			var chartType = new ChartType
			{
				Id = chartId,
				Type = ChartTypeType.Map,
				Title = title,
				LegendShow = false,
				TagSelection = TagSelection.Last,
				YAxisPosition = YAxisAlignment.DefaultPosition,
				TagKey = tagKey,
				Axis = new ChartTypeAxis[] { CreateXAxis(), CreateYAxis() },
				Data = new ChartTypeData
				{
					Annotation = annotations.ToArray(),
					Series = series.ToArray()
				}
			};

			if (contents.Count > 0)
				chartType.Description = contents.ToArray();

			if (kineticSubsetSelection)
			{
				chartType.KineticSubsetSelection = true;
				chartType.KineticSubsetSelectorColour = "Aqua";
				chartType.KineticSubsetSelectorWidth = 5;
				chartType.KineticSubsetSelectorDashType = DashTypes.Dash;
			}

			return new AnalysisControl { Chart = chartType };
		}

		private ChartTypeAxis CreateXAxis()
		{
			return CreateAxis(ChartTypeAxisID.X, XAxisDataType);
		}

		private ChartTypeAxis CreateYAxis()
		{
			return CreateAxis(ChartTypeAxisID.Y, YAxisDataType);
		}

		/// <summary>
		/// Every axis is linear, and the number type and time scale are always marked as specified.
		/// </summary>
		private ChartTypeAxis CreateAxis(ChartTypeAxisID axisId, XYReductionAxisDataType dataType)
		{
			return new ChartTypeAxis()
			{
				Id = axisId,
				Type = ChartTypeAxisType.Lin,
				Title = GetAxisTitle(dataType),
				NumberType = GetAxisNumberType(dataType),
				NumberTypeSpecified = true,
				TimeKineticScaleType = GetTimeScaleType(dataType),
				TimeKineticScaleTypeSpecified = true
			};
		}

		/// <summary>
		/// Value axes take the index-axis title. Any enum value other than the three handled throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private string GetAxisTitle(XYReductionAxisDataType dataType)
		{
			switch (dataType)
			{
				case XYReductionAxisDataType.Value:
					return GetIndexAxisTitle();

				case XYReductionAxisDataType.XAxis:
					return GetXAxisTitle();

				case XYReductionAxisDataType.YAxis:
					return GetYAxisTitle();

				default:
					throw new ArgumentOutOfRangeException("type", dataType, null);
			}
		}

		private string GetIndexAxisTitle() { return InputMatrices.First().Type.GenerateIndexAxisTitle(); }
		/// <summary>
		/// A first input matrix without an X axis gives a null title.
		/// </summary>
		private string GetXAxisTitle() { var axis = InputMatrices.First().GetAxis(0); return axis == null ? null : axis.GetTitle(); }
		/// <summary>
		/// With more than one input matrix the Y title comes from the first output matrix, so
		/// output matrices must already exist when axes are built. A matrix without a second axis
		/// (a kinetic reading's definition has its value axis only) gives no title, as the X axis does.
		/// </summary>
		private string GetYAxisTitle() { var matrix = InputMatrices.Count > 1 ? OutputMatrices.First() : InputMatrices.First(); var axis = matrix.GetAxis(1); return axis == null ? null : axis.GetTitle(); }

		/// <summary>
		/// Only an XAxis-data axis can be a time axis, and only when the first input's X axis is of
		/// type Time. The X axis is read directly here, so it must exist whenever an axis uses
		/// XAxis data.
		/// </summary>
		private ChartTypeAxisNumberType GetAxisNumberType(XYReductionAxisDataType dataType)
		{
			if (dataType == XYReductionAxisDataType.XAxis)
				return InputMatrices.First().GetAxis(0).Type == AxisType.Time ? ChartTypeAxisNumberType.Time : ChartTypeAxisNumberType.Numeric;

			return ChartTypeAxisNumberType.Numeric;
		}

		/// <summary>
		/// The matrix's TimeScale is cast to the chart enum, so the two enums must share their
		/// underlying values; any axis not showing X data gets Protected.
		/// </summary>
		private TimeKineticScaleType GetTimeScaleType(XYReductionAxisDataType dataType)
		{
			if (dataType == XYReductionAxisDataType.XAxis)
				return (TimeKineticScaleType)InputMatrices.First().TimeScale;

			return TimeKineticScaleType.Protected;
		}

		/// <summary>
		/// Only XAxis data gets units, so for units "s" the suffix is " (s)", and empty or missing
		/// units give "".
		/// </summary>
		private string GetAxisUnitsSuffix(XYReductionAxisDataType dataType)
		{
			if (dataType == XYReductionAxisDataType.XAxis)
				return GetXAxisUnitsSuffix();

			return "";
		}

		private string GetXAxisUnitsSuffix()
		{
			var units = InputMatrices[0].GetAxis(0)?.Units;

			return !string.IsNullOrEmpty(units) ? " (" + units + ")" : "";
		}

		/// <summary>
		/// A null point adds nothing. The annotation starts hidden and is shown only if its tag
		/// matches the first series when the chart is built.
		/// </summary>
		protected void AddAnnotation(XYDataPoint point, string tag, string text, PointType pointType)
		{
			if (point == null) 
				return;

			dataAnnotations.Add(new ChartTypeDataAnnotation { X = point.X, Y = point.Y, Tags = tag, Text = text, FontWeight = SciChartFontWeight.Bold, Foreground = GetColour(pointType), VerticalAnchorPoint = SciChartVerticalAnchorPoint.Bottom, Hidden = true });
		}

		/// <summary>
		/// At least two points are needed to draw a line, so shorter lists add nothing. Markers are
		/// turned off so that only the line shows.
		/// </summary>
		protected void AddMarkerSeries(IReadOnlyList<XYDataPoint> points, string tag, PointType pointType, int positionIndex)
		{
			if (points.Count < 2)
				return;

			ChartTypeDataSeriesAppearance appearance = CreateAppearance(pointType);
			appearance.Marker = Marker.None;
			appearance.MarkerSpecified = true;

			ChartTypeDataSeries series1 = new ChartTypeDataSeries
			{
				Name = ChartHelpers.GenerateSeriesName(pointType, positionIndex + 1),
				Type = ChartTypeDataSeriesType.Line,
				Tags = tag,
				Hidden = true,
				HiddenSpecified = true,
				Point = points.Select(p => new ChartTypeDataSeriesPoint { X = p.X, Y = p.Y }).ToArray(),
				Appearance = appearance
			};

			dataSeries.Add(series1);
		}

		/// <summary>
		/// Draws a vertical guide from the emphasis point down to the lowest Y among the points,
		/// and a horizontal guide to the smallest X among all the points, not only those at that
		/// lowest Y. For points (1,5), (2,3), (4,8) and emphasis (4,8), the lines run from (4,8) to
		/// (4,3) and from (4,8) to (1,8). An empty list throws from Min.
		/// </summary>
		protected void AddMinMaxLines(IReadOnlyList<XYDataPoint> points, XYDataPoint emphasisPoint, string tag, string text)
		{
			var minY = points.Min(p => p.Y);
			var minXAtMinY = points.Min(p => p.X);

			var emphasisLineV = new List<XYDataPoint>
			{
				new XYDataPoint(emphasisPoint.Index, emphasisPoint.X, emphasisPoint.Y, true, false),
				new XYDataPoint(emphasisPoint.Index, emphasisPoint.X, minY, true, false)
			};

			var emphasisLineH = new List<XYDataPoint>
			{
				new XYDataPoint(emphasisPoint.Index, emphasisPoint.X, emphasisPoint.Y, true, false),
				new XYDataPoint(emphasisPoint.Index, minXAtMinY, emphasisPoint.Y, true, false)
			};

			// The position index is recovered from the tag name rather than passed in.
			var positionIndex = GetPositionNumber(tag);

			AddMarkerSeries(emphasisLineV, tag, PointType.Line, positionIndex);
			AddMarkerSeries(emphasisLineH, tag, PointType.Line, positionIndex);

			AddAnnotation(emphasisPoint, tag, text, PointType.Line);
		}
		/// <summary>
		/// Only Candidate series allow flagging and write each point's Flagged state. Rejected
		/// series reuse the Candidate name but keep their own appearance, which hides the line.
		/// Matrix and container indices are written 1-based.
		/// </summary>
		protected void AddFlaggableSeries(IReadOnlyList<XYDataPoint> points, string tag, PointType pointType, int positionIndex, int matrixIndex)
		{
			if (points.Count == 0)
				return;

			ChartTypeDataSeries series = new ChartTypeDataSeries
			{
				AllowFlagging = pointType == PointType.Candidate,
				AllowFlaggingSpecified = true,
				Name = ChartHelpers.GenerateSeriesName(pointType == PointType.Rejected ? PointType.Candidate : pointType, positionIndex + 1),
				Type = ChartTypeDataSeriesType.TableLackPoints,
				Tags = tag,
				Hidden = true,
				HiddenSpecified = true,
				MatrixIndex = (matrixIndex + 1),
				MatrixIndexSpecified = true,
				ContainerIndex = (ZContainerIndex + 1),
				ContainerIndexSpecified = true,
				Point = points.Select(p => new ChartTypeDataSeriesPoint { X = p.X, Y = p.Y, PointIndex = p.Index, PointIndexSpecified = true, Flagged = p.IsFlagged, FlaggedSpecified = pointType == PointType.Candidate }).ToArray(),
				Appearance = CreateAppearance(pointType)
			};

			dataSeries.Add(series);
		}
		/// <summary>
		/// Every point is written as flagged and is drawn in the candidate colour, while the series
		/// is named as a Line series and cannot be flagged.
		/// </summary>
		protected void AddPlainSeries(List<XYDataPoint> points, string tag, int positionIndex)
		{
			if (points.Count == 0)
				return;

			var series = new ChartTypeDataSeries
			{
				AllowFlagging = false,
				AllowFlaggingSpecified = true,
				Name = ChartHelpers.GenerateSeriesName(PointType.Line, positionIndex + 1),
				Type = ChartTypeDataSeriesType.TableLackPoints,
				Tags = tag,
				Hidden = true,
				HiddenSpecified = true,
				Point = points.Select(p => new ChartTypeDataSeriesPoint { X = p.X, Y = p.Y, PointIndex = p.Index, PointIndexSpecified = true, Flagged = true, FlaggedSpecified = true }).ToArray(),
				Appearance = CreateAppearance(PointType.Candidate)
			};

			dataSeries.Add(series);
		}
		/// <summary>
		/// The text is wrapped in a one-item report whose single text element always has the id
		/// "Text1".
		/// </summary>
		protected void AddTextContent(string tag, string text)
		{
			contents.Add(new ChartTypeContent { Tag = tag, Report = new Report { Items = new BaseReportElement[] { new ReportText { Id = "Text1", Text = new string[] { text } } } } });
		}

		protected void AddTextContent(string tag, Report report)
		{
			contents.Add(new ChartTypeContent { Tag = tag, Report = report });
		}

		protected void AddExtremeSeries(string tag, double? value, int positionIndex, bool isMin = true)
		{
			var type = ChartTypeDataSeriesType.VerticalLine;

			var series = new ChartTypeDataSeries
			{
				Name = ChartHelpers.GenerateSeriesName(type + (isMin ? "Min" : "Max"), positionIndex + 1),
				Type = type,
				Tags = tag,
				Hidden = true,
				HiddenSpecified = true
			};

			// Data point is not used by SciChart to determine how line series should be scaled (only annotations).
			//  Add an emphasis point to the series only when a suitable value has been passed.
			if(value.HasValue)
				series.Point = new[] { new ChartTypeDataSeriesPoint { X = value.Value, Y = double.NaN } };

			dataSeries.Add(series);
		}
		/// <summary>
		/// Marker and line share one colour, and Rejected series show markers only.
		/// </summary>
		private static ChartTypeDataSeriesAppearance CreateAppearance(PointType pointType)
		{
			var appearance = new ChartTypeDataSeriesAppearance
			{
				MarkerColour = GetColour(pointType),
				LineColour = GetColour(pointType)
			};

			if (pointType == PointType.Rejected)
			{
				appearance.LineShow = false;
				appearance.LineShowSpecified = true;
			}

			return appearance;
		}
		/// <summary>
		/// Point types other than these three get a null colour.
		/// </summary>
		private static string GetColour(PointType pointType)
		{
			switch (pointType)
			{
				case PointType.Candidate:
					return candidateColour;

				case PointType.Line:
					return lineColour;

				case PointType.Rejected:
					return rejectedColour;
			}

			return null;
		}
		private static readonly string candidateColour = "Red";
		private static readonly string lineColour = "Blue";
		private static readonly string rejectedColour = "Gray";
		protected static readonly string excludedLabel = "Excluded";
		/// <summary>
		/// Converts a position name to its 1-based number within the layout's width and height,
		/// then subtracts 1 to give the 0-based index the Add* methods expect, since they add 1
		/// again when naming series.
		/// </summary>
		protected int GetPositionNumber(string positionName)
		{
			return PositionHelpers.ToPositionNum(positionName, LayoutDetails.Width, LayoutDetails.Height) - 1;
		}

		/// <summary>
		/// Lists the two axis choices by their enum names, for example "X Axis: XAxis".
		/// </summary>
		protected override IEnumerable<string> EnumerateTransformSettings()
		{
			yield return String.Format("X Axis: {0}", XAxisDataType);
			yield return String.Format("Y Axis: {0}", YAxisDataType);
		}
	}
}
