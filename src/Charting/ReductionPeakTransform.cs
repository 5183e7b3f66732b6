/*
 * Finds, for each partition, the unflagged point with the largest or smallest Y and returns either
 * its X or its Y as the reduction result. Along the way it adds chart series, a highlighted
 * annotation, a text line and range markers. ValidateSettingsCore stores the peak direction and
 * the result coordinate in two properties, defaulting to Max and X. CalculateArea, the chart
 * output, the analysis control title and the settings list all read those properties, so they rely
 * on validation having set them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting
{
    #region XY Reduction Peak Transform

    /// <summary>
    /// Reduction peak transformation
    /// </summary>
    internal sealed class ReductionPeakTransform : XYReductionTransform2<MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeak>
    {
        #region Members

        /// <summary>
        /// Peak direction chosen in ValidateSettingsCore; Max selects the highest Y, and any other
        /// value selects the lowest.
        /// </summary>
        ReductionPeaks ReductionPeaks { get; set; }
        /// <summary>
        /// Which coordinate of the peak point becomes the reduction result.
        /// </summary>
        MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakResult ReductionPeakResult { get; set; }

        public ReductionPeakTransform(Transform transform, ITransformContext context)
            : base(transform, context)
        {
        }

        /// <summary>
        /// Locates the peak among the unflagged points, picks its X or Y as the result, logs it,
        /// and adds the chart output before returning the same value.
        /// </summary>
        protected override Double? CalculateArea(DataPointPartition partition, string seriesName)
        {
            var seriesIndex = GetPositionNumber(seriesName);

            // Inputs:
            var peakPoint = GetPoint(partition);
            var outputValue = GetProperty(peakPoint);

            CurrentLog.Write(String.Format("Peak Point ({0}) found at ({1}, {2}) result = {3}.", this.ReductionPeaks, peakPoint.X, peakPoint.Y, outputValue), CalculationLogLevel.Detailed);

            // The chart output is added for every partition, so each partition contributes its own
            // series, annotation and text line.
            AssignTransformResult(partition, seriesName, seriesIndex, peakPoint, outputValue);
            return outputValue;
        }

        /// <summary>
        /// Flagged points are left out of the search, so a flagged outlier can never become the
        /// peak.
        /// </summary>
        private XYDataPoint GetPoint(DataPointPartition partition)
        {
            return ReductionPeaks == ReductionPeaks.Max ? MaxPoint(partition.UnflaggedPoints) : MinPoint(partition.UnflaggedPoints);
        }

        /// <summary>
        /// Linear scan that starts at index 0, so the list must hold at least one point. The strict
        /// comparison keeps the first of equal maxima: for Y values 2, 5, 5 it returns index 1.
        /// </summary>
        private XYDataPoint MaxPoint(IReadOnlyList<XYDataPoint> dataPoints)
        {
            var ymax = 0;
            for (var i = 0; i < dataPoints.Count; i++)
            {
                if (dataPoints[i].Y > dataPoints[ymax].Y)
                    ymax = i;
            }
            return dataPoints[ymax];
        }

        /// <summary>
        /// Mirror of MaxPoint using a strict less-than, so for Y values 4, 1, 1 the first minimum
        /// at index 1 wins.
        /// </summary>
        private XYDataPoint MinPoint(IReadOnlyList<XYDataPoint> dataPoints)
        {
            var ymin = 0;
            for (var i = 0; i < dataPoints.Count; i++)
            {
                if (dataPoints[i].Y < dataPoints[ymin].Y)
                    ymin = i;
            }
            return dataPoints[ymin];
        }

        private Double GetProperty(XYDataPoint peakPoint)
        {
            // Only an explicit Y setting returns Y; every other value falls back to X.
            return ReductionPeakResult == MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakResult.Y ? peakPoint.Y : peakPoint.X;
        }

        /// <summary>
        /// Override to determine if the state of the object has all valid data, if so
        /// return <c>true</c>.
        /// </summary>
        /// <param name="errorDescription">Error or invalid state description when returning <c>false</c>.</param>
        /// <returns>True if all object state is valid and command can be executed, otherwise false.</returns>
        protected override bool ValidateSettingsCore(out String errorDescription)
        {
            errorDescription = null;

            // Settings are cached here because the calculation and display methods read the
            // properties rather than TransformSettings.
            ReductionPeaks = GetPeak();
            ReductionPeakResult = GetPeakResult();

            return true;
        }


        private ReductionPeaks GetPeak()
        {
            // An unspecified peak defaults to Max.
            if (!TransformSettings.PeakSpecified)
            {
                return ReductionPeaks.Max;
            }
            else
            {
                return TransformSettings.Peak;
            }
        }

        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakResult GetPeakResult()
        {
            // An unspecified result defaults to X.
            if (!TransformSettings.ResultSpecified)
            {
                return MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakResult.X;
            }
            else
            {
                return TransformSettings.Result;
            }
        }

        private void AssignTransformResult(DataPointPartition partition, String seriesName, Int32 seriesIndex, XYDataPoint peakPoint, Double outputValue)
        {
            // Used points are drawn normally and unused points as excluded, both sharing the
            // series index and the input Z index.
            AddFlaggableSeries(partition.UsedPoints, seriesName, PointType.Normal, seriesIndex, InputMatrix.ZIndex);
            AddFlaggableSeries(partition.UnusedPoints, seriesName, PointType.Excluded, seriesIndex, InputMatrix.ZIndex);
            AddAnnotation(peakPoint, seriesName, string.Format("Peak ({0},{1})", peakPoint.X, peakPoint.Y), PointType.Highlight);

            var peakText = this.ReductionPeaks == ReductionPeaks.Max ? "Maximum" : "Minimum";
            // The units shown for the result follow whichever coordinate was chosen as the result.
            var outputUnits = this.ReductionPeakResult == MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakResult.X ? this.XAxisUnits : this.YAxisUnits;
            // X, Y and the result are each formatted by a different helper, and only the result is
            // formatted with the culture held by CultureHolder.
            AddTextContent(seriesName,
                                     string.Concat(peakText, " point is (", FormatValueAsDefault(peakPoint.X, this.XAxisUnits), CsvFormatter.DetermineListSeparator(CultureInfo.InvariantCulture), " ", FormatValueAsInputMatrix(peakPoint.Y, this.YAxisUnits), "), result is ", FormatValueAsOutputMatrix(outputValue, outputUnits, CultureHolder.Culture)));

            // Adds series at the XMin and XMax bounds; the boolean tells the two calls apart.
            AddExtremeSeries(seriesName, this.XMin, seriesIndex, true);
            AddExtremeSeries(seriesName, this.XMax, seriesIndex, false);

        }

        /// <param name="id">Cross-hair value to set.</param>
        [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            // The title includes the peak direction, for example "Peak (Max)".
            return BuildAnalysisControl(id, string.Format("Peak ({0})", this.ReductionPeaks), "Position", true);
        }

        /// <summary>
        /// Transformation settings display in analyses list. This is in addition to column title and creation timestamp.
        /// </summary>
        protected override IEnumerable<String> EnumerateTransformSettings()
        {
            // The base settings come first, followed by the peak and result lines.
            foreach (var setting in base.EnumerateTransformSettings())
                yield return setting;
            yield return string.Format("Peak: {0}", this.ReductionPeaks);
            yield return string.Format("Result: {0}", this.ReductionPeakResult);
        }

        #endregion
    }

    #endregion XY Reduction Peak Transform
}
