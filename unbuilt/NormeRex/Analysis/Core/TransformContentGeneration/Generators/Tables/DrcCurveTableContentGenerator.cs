/*
 * Produces one curve data table for each sample group of each successfully fitted transform result
 * in a single Z-container. Generate walks the filtered session data lazily and hands each sample
 * group to BuildTable. BuildTable asks CreateForDRC for a DRC table built from sample references.
 * There is one reference per distinct dose parameter, named with a 1-based dose number and
 * coloured with the sample's table colour. Each reference's positions carry the replicates'
 * calculated values, pinned against the output matrix Id.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    /// <summary>
    /// Generates curve data tables for DRC transform result.
    /// </summary>
    internal class DrcCurveTableContentGenerator : IReportContentGenerator
    {
        /// <summary>
        /// Gets the content generator context.
        /// </summary>
        private TransformReportGeneratorContext<DoseResponseCurvesSettings> Context { get; }

        /// <summary>
        /// Gets the Z-container index this content generator has been generated for.
        /// </summary>
        private int ZContainerIndex { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrcCurveTableContentGenerator" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="zContainerIndex">Index of the z container.</param>
        /// <exception cref="System.ArgumentNullException">context</exception>
        public DrcCurveTableContentGenerator(
            TransformReportGeneratorContext<DoseResponseCurvesSettings> context,
            int zContainerIndex)
        {
            Context = context ?? throw new System.ArgumentNullException(nameof(context));
            ZContainerIndex = zContainerIndex;
        }

        /// <summary>
        /// Generates content for transform results.
        /// </summary>
        /// <param name="logger">Logger used for this operation. May be <c>null</c>.</param>
        /// <param name="contentItem">Current content item.</param>
        /// <returns>
        /// IEnumerable{ICurveDataTable}.
        /// </returns>
        public IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {
            // Nothing is built until the caller iterates. A result with several sample groups
            // yields several tables, and all of them share the content item's Id.
            foreach (var data in GetSuccessfulTransformData())
            {
                foreach (var sampleGroupInfo in data.SampleData)
                {
                    yield return BuildTable(contentItem, sampleGroupInfo);
                }
            }
        }

        private IEnumerable<ITransformData> GetSuccessfulTransformData()
        {
            // A result needs both the matching Z-container and a successful fit, so a failed fit
            // produces no table at all.
            return Context.TransformSessionData.Where(x => x.ZContainerIndex == ZContainerIndex && x.TransformCurveFit.FittedResult.IsSuccess);
        }

        private IReportContent BuildTable(TransformContentItem contentItem, SampleGroupInfo sampleGroupInfo)
        {
            // ToList runs the GetSampleReference iterator once, here, so every reference and its
            // colour lookup are built before the table is created.
            var result = CurveDataTable.CreateForDRC(
                Context.ProcessorData,
                GetSampleReference(sampleGroupInfo).ToList(),
                Context.Transform,
                ZContainerIndex);
            
            // The ID is set after creation, so every table from one content item carries the same
            // ID.
            result.ID = contentItem.Id;
            return result;
        }

        private IEnumerable<ISampleReference> GetSampleReference(SampleGroupInfo sampleGroupInfo)
        {
            var color = Context.SampleColorCollection.GetTableColor(sampleGroupInfo.Sample);
            // GroupBy keeps groups in order of first appearance, so dose numbers follow the data
            // order, not the order of the dose values.
            var dilutions = sampleGroupInfo.Data
                .GroupBy(x => x.Parameter)
                .ToArray();

            for (int dilutionIndex = 0; dilutionIndex < dilutions.Length; dilutionIndex++)
            {
                var x = dilutions[dilutionIndex];
                // The number is 1-based: a sample named A with three distinct parameters gives "A
                // (Dose 1)", "A (Dose 2)" and "A (Dose 3)".
                var sampleName = $"{GetSampleName(sampleGroupInfo.Sample)} (Dose {dilutionIndex + 1})";
                var positions = x.Select(GetPositionReference);
                var sampleReference = SampleReference.FromDoseDilution(
                    sampleGroupInfo.Sample,
                    x.Key,
                    sampleName,
                    color,
                    positions);

                yield return sampleReference;
            }
        }

        private IPositionReference GetPositionReference(SampleReplicateInfo sampleReplicateInfo)
        {
            var positionReference = new PositionReference(sampleReplicateInfo.ZPositionIndex, null);
            // The replicate's calculated value is pinned as a fixed value under the output matrix
            // Id, so the table shows that value for this position.
            positionReference.SetFixedValue(Context.TransformMatrixData.OutputMatrix.Id, sampleReplicateInfo.CalcValue);
            return positionReference;
        }

        private string GetSampleName(SampleInfo sampleInfo)
        {
            // The name depends on the Z-container, on whether plex containers are used, and on the
            // configured unknown-sample names.
            return Context.ProcessorData.LayoutDetails.GetSampleName(
                sampleInfo,
                ZContainerIndex,
                Context.ProcessorData.Measurements.UsePlexContainers,
                Context.ProcessorData.UnknownSampleNames);
        }
    }
}
