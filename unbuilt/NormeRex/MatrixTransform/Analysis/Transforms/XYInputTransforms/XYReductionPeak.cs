/*
 * Reduces each position's XY points to one number taken from the curve's extreme point. CalcData
 * finds the highest or lowest Y among used, unflagged points and returns that point's X or Y, as
 * chosen in the reduction settings. It also records the position's series, an annotation, a
 * description, two movable X axes and a log line. When a setting is not specified, the peak
 * defaults to Maximum and the result defaults to X.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Xml.HighContent;
using NormeRex.Data.Exceptions;
using NormeRex.Data.Xml;
using NormeRex.Data.Layout;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.DirectAccess;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.CurveFits.Espacio.Expressions;
using NormeRex.MatrixTransform.Analysis.CurveFits.Enumerations;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
	public class XYReductionPeak : XYReductionBase
	{
		public XYReductionPeak(Data.Xml.MatrixTransformAnalysisTransformsTransform transform, NormeRex.Data.Layout.LayoutDetails.Layout layoutDetails)
			: base(transform, layoutDetails)
		{ }

		protected override double? CalcData(List<DataPoint> allDataPoints, string position)
		{
			// Flagged points still count as used: they appear in the included series but take no
			// part in the peak search.
			var unusedDataPoints = allDataPoints.Where(x => !x.IsUsed).ToList();
			var usedGoodDataPoints = allDataPoints.Where(x => x.IsUsed && !x.IsFlagged).ToList();
			var usedDataPoints = allDataPoints.Where(x => x.IsUsed).ToList();
			// An unspecified peak is treated as Maximum here and in CreateAnalysisControl, so the
			// label and the calculation agree.
			dynamic peakSetting = ReductionSettings.PeakSpecified
				? ReductionSettings.Peak
				: MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakPeak.Maximum;
			DataPoint peak = peakSetting == MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakPeak.Maximum
				? GetMaxPoint(usedGoodDataPoints)
				: GetMinPoint(usedGoodDataPoints);
			// With points (1,4), (2,9), (3,6) and Maximum, the peak is (2,9), so the result is 2,
			// or 9 when Y is selected.
			double peakResult = ReductionSettings.ResultSpecified
				? (ReductionSettings.Result == MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakResult.X ? peak.X : peak.Y)
				: peak.X;
			int pos = GetPositionById(position, LayoutDetails.Width);
			AddSeriesForPosition(usedDataPoints, position, NormeRex.Data.Helpers.PointType.Included, pos);
			AddSeriesForPosition(unusedDataPoints, position, NormeRex.Data.Helpers.PointType.Excluded, pos);
			AddAnnotation(peak, position, String.Format("Peak ({0},{1})", peak.X, peak.Y), NormeRex.Data.Helpers.PointType.OutputPoint);

			string peakType = peakSetting == MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakPeak.Maximum
				? "Maximum"
				: "Minimum";
			// X and Y are joined with the current culture's separator from the CSV formatter, and
			// X, Y and the result each use their own formatter.
			AddDescription(position, String.Format("{0} point is ([[{1}]]{2} [[{3}]]), result is [[{4}]]",
				peakType,
				FormatValueAsDefault(peak.X),
				Data.CsvFormatter.DetermineSeparator(CultureInfo.CurrentCulture),
				FormatValueAsInputMatxix(peak.Y),
				FormatValueAsOutputMatxix(peakResult)
				));
			AddXMovableAxis(position, XMin, pos);
			AddXMovableAxis(position, XMax, pos, false);
			// Casting to object keeps this String.Format call statically bound despite the dynamic
			// peakSetting.
			Logger.WriteCalculationLog(String.Format("Position {0} Peak Point ({1}) found at ({2}, {3}) result = {4}.", position, (object)peakSetting, peak.X, peak.Y, peakResult), AnalysisLoggerLevel.Summary);
			return peakResult;
		}

		protected override bool ValidateTransformSettings()
		{
			return ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeak>();
		}

		public override AnalysisControl CreateAnalysisControl(string id)
		{
			object peakTypeAsString = ReductionSettings.PeakSpecified
				? ReductionSettings.Peak
				: MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakPeak.Maximum;
			return GetAnalysisControl(id, String.Format("Peak ({0})", peakTypeAsString), "Position", true);
		}

		/// <summary>
		/// Keeps the first index holding the largest Y, because the comparison is strict; for
		/// example, Y values 3, 7, 7 give index 1. An empty list throws ArgumentOutOfRangeException
		/// at dataPoints[0].
		/// </summary>
		private DataPoint GetMaxPoint(List<DataPoint> dataPoints)
		{
			int index = 0;
			for (int i = 0; i < dataPoints.Count; i++)
			{
				if (dataPoints[i].Y > dataPoints[index].Y)
				{
					index = i;
				}
			}
			return dataPoints[index];
		}

		/// <summary>
		/// Mirrors GetMaxPoint with a strict less-than, so the earliest of equal lowest Y values
		/// wins.
		/// </summary>
		private DataPoint GetMinPoint(List<DataPoint> dataPoints)
		{
			int index = 0;
			for (int i = 0; i < dataPoints.Count; i++)
			{
				if (dataPoints[i].Y < dataPoints[index].Y)
				{
					index = i;
				}
			}
			return dataPoints[index];
		}
	}
}
