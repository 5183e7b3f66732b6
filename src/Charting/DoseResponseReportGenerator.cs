/*
 * Builds dose-response report tables from curve-fit results held by the transform context. Session
 * entries are kept only if they are in the given Z container and their fit succeeded. Each sample
 * group in them yields one table, with one row per distinct dose. Each row's replicates carry
 * their calculated value pinned to the output matrix id. Results are produced lazily, so filtering
 * and grouping run only as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    internal class DoseResponseReportGenerator : IReportContentGenerator
    {
        private readonly TransformReportGenerator<DoseResponseCurvesSettings> _context;

        private readonly int _zIndex;

        public DoseResponseReportGenerator(TransformReportGenerator<DoseResponseCurvesSettings> context, int zContainerIndex)
        {
            // Only the context is checked; the Z container index is stored as given and used to
            // filter data and resolve sample names.
            if (context == null) throw new ArgumentNullException("context");

            _context = context;
            _zIndex = zContainerIndex;
        }

        private TransformReportGenerator<DoseResponseCurvesSettings> Context
        {
            get { return _context; }
        }

        private int ZContainerIndex
        {
            get { return _zIndex; }
        }

        /// <summary>
        /// Iterator: nothing runs until enumeration, and every table yielded for one item gets that
        /// item's Id.
        /// </summary>
        public IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase logger, TransformContentItem item)
        {
            foreach (var r in GetFittedData())
            {
                foreach (var sgi in r.SampleData)
                {
                    yield return CreateSampleTable(item, sgi);
                }
            }
        }

        private IEnumerable<ITransformData> GetFittedData()
        {
            // An entry must pass both tests, so fits from other Z containers and failed fits
            // produce no tables.
            return Context.TransformSessionData.Where(r => r.ZContainerIndex == ZContainerIndex && r.TransformCurveFit.FittedResult.IsSuccess);
        }

        private IReportContent CreateSampleTable(TransformContentItem item, SampleGroupInfo groupInfo)
        {
            var result = CurveDataReportContent.CreateDoseContent(
                Context.ProcessorData,
                GetRefs(groupInfo).ToList(),
                Context.CurrentTransform,
                ZContainerIndex
                );
            result.ID = item.Id;
            return result;
        }

        private IEnumerable<ISampleReference> GetRefs(SampleGroupInfo groupInfo)
        {
            // The colour is looked up once per sample, so all of a sample's dose rows share it.
            var fillColor = Context.SampleColors.GetTableColor(groupInfo.Sample);

            // Group replicates by dose (calculated parameter)
            var doseGroups = groupInfo.Data.GroupBy(sr => sr.Parameter).ToArray();
            // GroupBy keeps first-appearance order, so parameters 10, 10, 5 give "Dose 1" for 10
            // with two replicates and "Dose 2" for 5.
            for (int i = 0; i < doseGroups.Length; ++i)
            {
                var dilution = doseGroups[i];
                string caption = string.Format("{0} (Dose {1})", GetSampleName(groupInfo.Sample), i+1);
                // Get the replicate refs:
                var posRefs = dilution.Select(MakeRef);

                // posRefs is a deferred query, so MakeRef runs only when the reference's
                // replicates are enumerated.
                yield return SampleReference.FromDoseDilution(groupInfo.Sample, dilution.Key, caption, fillColor, posRefs);
            }
        }

        private IPositionReference MakeRef(SampleReplicateInfo replicateInfo)
        {
            var pos = new PositionReference(
                replicateInfo.ZPositionIndex,
                null);

            // Fixes the replicate's calculated value under the output matrix id.
            pos.SetFixedValue(Context.TransformMatrixData.OutputMatrix.Id, replicateInfo.CalcValue);
            return pos;
        }

        private string GetSampleName(LayoutDetails.SampleInfo sample)
        {
            // The name depends on the Z container and on whether plex containers are used.
            return Context.ProcessorData.LayoutDetails.GetSampleName(
                sample,
                ZContainerIndex,
                Context.ProcessorData.Measurements.UsePlexContainers,
                Context.ProcessorData.UnknownSampleNames);
        }
    }
}
