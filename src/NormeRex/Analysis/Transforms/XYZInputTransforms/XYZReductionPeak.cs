/*
 * Reduces a group of XYZ points to one coordinate of the point with the highest or lowest Z among
 * those used and not flagged. ValidateTransformSettings reads the peak direction and result axis
 * into private properties, using Max and Z when they are unspecified, so it must run before
 * CalcData for the chosen options to apply. EnumerateTransformSettings reports both resolved
 * values after the base settings.
 */
using NormeRex.Data.Xml;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Transforms.XYZInputTransforms
{
    public sealed class XYZReductionPeak : XYZReductionBase<TransformSettingsScanReductionPeak>
    {
        public XYZReductionPeak(Transform transform, PlugIns.ITransformContext transformContext) : base(transform, transformContext)
        {
        }
                
        /// <summary>
        /// Set by ValidateTransformSettings; any value other than Max makes CalcData search for the
        /// minimum.
        /// </summary>
        private ReductionPeaks ReductionPeaks { get; set; }

        private ReductionPeakResult ReductionPeakResult { get; set; }

        protected override double CalcData(IReadOnlyList<XYZDataPoint> dataPoints)
        {
            var data = dataPoints.Where(x => x.IsUsed && !x.IsFlagged).ToList();
            // Both peak searches read data[0] first, so at least one valid point is expected.
            var peakDataPoint = ReductionPeaks == ReductionPeaks.Max ? PeakMaximum(data) : PeakMinimum(data);

            switch (ReductionPeakResult)
            {
                case ReductionPeakResult.X:
                    return peakDataPoint.X;
                case ReductionPeakResult.Y:
                    return peakDataPoint.Y;
                case ReductionPeakResult.Z:
                    return peakDataPoint.Z;
                // A result value without its own case falls back to the X coordinate.
                default:
                    return peakDataPoint.X;
            }
        }

        /// <summary>
        /// A linear scan keeps the index of the largest Z; the strict comparison keeps the earlier
        /// point on ties, so Z values 3, 7, 7 return the point at index 1.
        /// </summary>
        private XYZDataPoint PeakMaximum(List<XYZDataPoint> data)
        {
            int index = 0;
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].Z > data[index].Z)
                {
                    index = i;
                }
            }
            return data[index];
        }

        /// <summary>
        /// Mirrors PeakMaximum for the smallest Z, and the first of equal minima wins.
        /// </summary>
        private XYZDataPoint PeakMinimum(List<XYZDataPoint> data)
        {
            int index = 0;
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].Z < data[index].Z)
                {
                    index = i;
                }
            }
            return data[index];
        }

        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            if (!ValidateSettingsOfType<TransformSettingsScanReductionPeak>(out errorMessage))
                return false;

            errorMessage = null;
            // Stores the resolved options that CalcData and EnumerateTransformSettings read later.
            ReductionPeaks = GetReductionPeaks();
            ReductionPeakResult = GetReductionPeakResult();

            return true;
        }

        /// <summary>
        /// Returns Max when the settings leave Peak unspecified, whatever value Peak holds then.
        /// </summary>
        private ReductionPeaks GetReductionPeaks()
        {
            if (!TransformSettings.PeakSpecified)
                return ReductionPeaks.Max;

            return TransformSettings.Peak;
        }

        private ReductionPeakResult GetReductionPeakResult()
        {
            if (!TransformSettings.ResultSpecified)
                return ReductionPeakResult.Z;

            return TransformSettings.Result;
        }

        /// <summary>
        /// Adds the resolved options to the base lines, for example Peak: Max and Result: Z when
        /// neither setting is specified.
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
                yield return setting;

            yield return $"Peak: {ReductionPeaks}";
            yield return $"Result: {ReductionPeakResult}";
        }
    }
}
