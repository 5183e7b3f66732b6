using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using NormeRex.Data;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Xml;
using NormeRex.Data.Report;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using System.Text.RegularExpressions;

namespace Charting
{
	/// <summary>
	///		Contains the details of a chart report content
	/// </summary>
	internal class ChartSeriesTableGenerator : TransformContentGeneratorBase
	{
		#region Private constants

		/// <summary>
		///		Number of significant figures used when rounding the X axis limits
		/// </summary>
		private const int XAxisSignificantFigures = 7;

		/// <summary>
		///		Placeholder in titles that is replaced by the name of a separately plotted chart
		/// </summary>
		private const string C_SAMPLEID_REGEX = "{SampleID}";

		/// <summary>
		///		Chart colour that should be used when drawing an 'indicator'-style line
		///		for a sample e.g. EC50 line
		/// </summary>
		private const string ChartColoursSampleKey = "Blue";

		#endregion

		#region Private fields

		private readonly ChartContent mChartContent;
		private readonly double mXAxisMinimum;
		private readonly double mXAxisMaximum;

		#endregion

		#region Constructors

		public ChartSeriesTableGenerator (IGeneratorContext pluginContext, ICalculationLoggerBase logger, TransformContentReportContent reportContent, ChartContent content, int contentSequence) :
			base (pluginContext, logger, reportContent, contentSequence)
		{
			mChartContent   = EnsureChartContentDefaultsAreSet (content);
			// Read through the ChartContent property, so this depends on mChartContent being
			// assigned on the line above; swapping the two would dereference a null field.
			// Flooring the minimum and ceiling the maximum only widens the range, so points at the
			// exact limits stay inside it.
			mXAxisMinimum   = ChartContent.XMin.FloorSignificant (XAxisSignificantFigures);
			mXAxisMaximum   = ChartContent.XMax.CeilingSignificant (XAxisSignificantFigures);
		}

		#endregion

		#region Private properties

		/// <summary>
		///		The original content
		/// </summary>
		private ChartContent ChartContent
		{
			get
			{
				return mChartContent;
			}
		}

		/// <summary>
		///		The rounded minimum of the X axis
		/// </summary>
		private double XMin
		{
			get
			{
				return mXAxisMinimum;
			}
		}

		/// <summary>
		///		The rounded maximum of the X axis
		/// </summary>
		private double XMax
		{
			get
			{
				return mXAxisMaximum;
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		///		Returns a build content for a particular tier
		/// </summary>
		protected override IEnumerable<ITableData> GenerateTableData (string tierName)
		{
			// If we're plotting separate charts
			if (ChartContent.PlotSeparateCharts)
			{
				// Part numbers start at 1 and are appended to the ID so each separate chart gets a
				// distinct ID within the tier.
				int partNo = 1;

				// Run through all the separate charts
				foreach (ChartContent.SeparateChartSeriesModel thisChart in ChartContent.SeparateChartSeries)
				{
					// Return it - with a tweaked ID, title and probably a Y title
					yield return GenerateSingleChart 
					(
						tierName + ChartContent.ID + "_Part" + partNo, 
						thisChart.Name,
						thisChart.Series
					);
					partNo++;
				}
			}
			else
				// Otherwise return a single chart, like we've always done
				yield return GenerateSingleChart (tierName + ChartContent.ID, null, ChartContent.Series);
		}

		/// <summary>
		///		Generates a single chart
		/// </summary>
		private ChartData GenerateSingleChart (string contentID, string chartOverrideTitle, IEnumerable<ReportChartSeries> additionalSeries)
		{
			// Create a chart containing the title and content
			ChartData chartData = new ChartData
			{
				Id			= contentID,

				XAxisType	= ChartContent.XAxisType,
				YAxisType	= ChartContent.YAxisType,

				ChartTitle				= GetChartTitleForSeparatePlotting (chartOverrideTitle),

				ChartSeries				= additionalSeries.ToList (),

				XMax					= XMax,
				XMin					= XMin,
				
				XAxisLogBase			= ChartContent.XAxisLogBase,
				YAxisLogBase			= ChartContent.YAxisLogBase,

				XAxisTitle				= GetAdjustedTitle (ChartContent.XAxisTitle, chartOverrideTitle),
				YAxisTitle				= GetAdjustedTitle (ChartContent.YAxisTitle, chartOverrideTitle),

				RowSpaceAfter			= ChartContent.RowSpaceAfter,

				Type					= ChartContent.Type,
				Size					= ChartContent.Size,

				ChartCustomization  = ChartContent.ChartCustomization ?? new ChartCustomization (),
				CustomizableChartType = ChartContent.CustomizableChartType
			};

			// Log it
			LogChartSeries (chartData.ChartSeries);

			// Do any calculations on the chartdata that should be made
			ApplyChartCalculations (chartData);

			// Now add the vertical lines
			AddVerticalLines (chartData);

			// Return it
			return chartData;
		}

		private string GetChartTitleForSeparatePlotting (string chartOverrideTitle)
		{
			var chartTitle = ChartContent.ChartTitle;
			// Only with separate charts does an empty title fall back to the part name; a single
			// chart keeps its empty title.
			if (string.IsNullOrEmpty (chartTitle) &&
				ChartContent.PlotSeparateCharts)
				return chartOverrideTitle;

			return GetAdjustedTitle (chartTitle, chartOverrideTitle);
		}

		/// <summary>
		/// Only named series are logged; unnamed ones are skipped.
		/// </summary>
		private void LogChartSeries (IEnumerable<ReportChartSeries> chartSeries)
		{
			var seriesLogger = Log.Write ("Generated chart series");

			foreach (var s in chartSeries.Select (_ => _.Name)
										 .Where (_ => !string.IsNullOrEmpty (_)))
				seriesLogger.Write (s);
		}

		private string GetAdjustedTitle (string title, string chartPlotSeparateValue)
		{
			// A null part name means a single chart, so the title is left untouched.
			if (chartPlotSeparateValue == null || title == null)
				return title;

			// The placeholder is used as a regex pattern; the braces are not a valid quantifier
			// here, so they match literally, and case is ignored so "{sampleid}" is replaced too.
			// The replacement value is passed as a regex replacement, so a '$' in a chart name is
			// treated as a substitution token.
			return Regex.Replace (title, C_SAMPLEID_REGEX, chartPlotSeparateValue, RegexOptions.IgnoreCase);
		}

		private void ApplyChartCalculations (ChartData chartData)
		{
			// Work out the range of Y values within the X axis range
			var calcs = GetChartCalculations (chartData.ChartSeries);

			// If there are no values, there is nothing to do
			if (!calcs.IsSpecified)
				return;

			// If the range is skewed, leave the Y axis alone
			if (AxisScaling.IsSkewedRange (calcs))
				return;

			// Otherwise expand the range to the tick boundaries
			var expandedRange = AxisScaling.ExpandToTickBoundaries (calcs);

			// Apply the calculated Ymin value
			chartData.YMin = expandedRange.Min;
			// Without the Specified flag the YMin value would not be treated as set.
			chartData.YMinSpecified = true;
		}

		private void AddVerticalLines (ChartData chartData)
		{
			// Add one line for each evaluation point
			foreach (var point in ChartContent.EvaluationPoints)
				chartData.ChartSeries.Add (GetChartSeries (chartData, point));
		}

		/// <summary>
		/// Evaluation point lines are added hidden, drawn as a line with no markers in the sample
		/// indicator colour.
		/// </summary>
		private ReportChartSeries GetChartSeries (ChartData chartData, EvaluationPoint point)
		{
			return new ReportChartSeries
			{
				Name			= point.Name,
				Hidden			= true,
				HiddenSpecified = true,
				Type			= ReportChartSeriesType.Line,
				Point			= GetChartSeriesPoints (point, chartData).ToArray (),
				Appearance		= new ReportChartSeriesAppearance
				{
					Marker = ReportChartSeriesAppearanceMarker.None,
					MarkerSpecified = true,
					MarkerColour = ChartColoursSampleKey,
					LineColour = ChartColoursSampleKey
				}
			};
		}

		/// <summary>
		/// Runs after ApplyChartCalculations, so chartData.YMin is the expanded tick-boundary
		/// minimum when one was calculated; otherwise it is whatever the default is.
		/// </summary>
		private IEnumerable<ReportChartSeriesPoint> GetChartSeriesPoints (EvaluationPoint point, ChartData chartData)
		{
			// Line goes from the XMin of the chart across to the point, then down to the YMin of the chart
#pragma warning disable IDE0055
			var points = new []
			{
				(x: chartData.XMin,	y: point.Y),
				(x: point.X,		y: point.Y),
				(x: point.X,		y: chartData.YMin),
			};
#pragma warning restore IDE0055

			// X is formatted to 10 significant figures with the invariant culture so it parses
			// back the same way in IsPointWithinCurrentXAxisRange.
			return points.Select 
			(_ => 
				new ReportChartSeriesPoint
				{
					X = NormeRex.Data.DoubleFormattingTypes.SignificantFigures (_.x, 10, System.Globalization.CultureInfo.InvariantCulture),
					Y = _.y
				}
			);
		}

		private SegmentRange GetChartCalculations  (IEnumerable<ReportChartSeries> chartSeries)
		{
			// Collect the Y values of all points within the current X axis range
			var allPoints	= chartSeries.SelectMany 
			(
				_ => _.Point
			)
			.Where 
			(
				IsPointWithinCurrentXAxisRange
			)
			.Select
			(
				_ => _.Y
			);

			double? max = null;
			double? min = null;
			// Single pass tracking both extremes; the nullable start means the first value
			// initialises both.
			foreach (var x in allPoints)
			{
				if (max == null || max.Value < x)
					max = x;

				if (min == null || min.Value > x)
					min = x;
			}

			// An empty SegmentRange is returned when no point fell inside the X range, which
			// ApplyChartCalculations treats as "nothing to do" and leaves YMin unset.
			return max == null ? new SegmentRange () : new SegmentRange (min.Value, max.Value);
		}

		private bool IsPointWithinCurrentXAxisRange (ReportChartSeriesPoint point)
		{
			// X values are strings, so anything that fails to parse or parses as NaN is left out
			// of the Y range rather than throwing. Both limits are inclusive.
			if (double.TryParse (point.X, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double x) &&
				!double.IsNaN (x) &&
				x <= XMax &&
				x >= XMin)
				return true;

			return false;
		}

		/// <summary>
		///		Sets up all of the chart defaults that we want to ensure are set
		/// </summary>
		private ChartContent EnsureChartContentDefaultsAreSet (ChartContent chartContent)
		{
			// Ensure that there is a valid title
			if (String.IsNullOrEmpty (chartContent.ChartTitle))
				if (TryGetChartTitle (out string chartTitle))
					chartContent.ChartTitle = chartTitle;

			// Ensure that there is a valid size
			if (TryGetChartSize (out ReportChartSize chartSize))
				chartContent.Size = chartSize;

			// Return it
			return chartContent;
		}

		#endregion
	}
}
