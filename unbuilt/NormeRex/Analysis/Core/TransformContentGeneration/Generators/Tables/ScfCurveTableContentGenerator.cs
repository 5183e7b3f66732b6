/*
 * Builds the SCF curve data table for one transform data. Each sample group whose sample type is
 * the standard or zero type from the settings becomes a concentration-based sample reference with
 * its positions. These references go to CurveDataTable.CreateForSCF together with the processor
 * data, the transform and the Z container index. The table then gets the content item's id.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class ScfCurveTableContentGenerator : IReportContentGenerator
    {
        private TransformReportGeneratorContext<StandardCurveFitSettings> Context { get; }
        private ITransformData TransformData { get; }
        private int ZContainerIndex { get; }

        public ScfCurveTableContentGenerator(
            TransformReportGeneratorContext<StandardCurveFitSettings> context,
            ITransformData transformData,
            int zContainerIndex)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            TransformData = transformData ?? throw new ArgumentNullException(nameof(transformData));
            ZContainerIndex = zContainerIndex;
        }

        public IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {
            var curveDataTable = CurveDataTable.CreateForSCF(
                Context.ProcessorData,
                EnumerateSampleReferences().ToList(),
                Context.Transform,
                ZContainerIndex
            );
            curveDataTable.ID = contentItem.Id;
            yield return curveDataTable;
        }

        private IEnumerable<ISampleReference> EnumerateSampleReferences()
        {
            foreach (var standardData in GetStandardData())
            {
                yield return AsSampleReference(standardData);
            }
        }

        private ISampleReference AsSampleReference(SampleGroupInfo sampleGroupInfo)
        {
            // Gives one PositionReference per data point, pairing its Z position index with its Z
            // container index.
            var positionReference = sampleGroupInfo.Data
                .Select(pi => new PositionReference(pi.ZPositionIndex, pi.ZContainerIndex));
            return SampleReference.FromConcentration(
                sampleGroupInfo.Sample,
                sampleGroupInfo.Parameter,
                positionReference);
        }

        private IEnumerable<SampleGroupInfo> GetStandardData()
        {
            // Standard and zero samples both feed the curve table.
            var sampleTypeIds = new[] {Context.TransformSettings.StandardType, Context.TransformSettings.ZeroType};
            return GetSampleData(sampleTypeIds);
        }

        private IEnumerable<SampleGroupInfo> GetSampleData(int[] sampleIds)
        {
            foreach (var sampleGroupInfo in TransformData.SampleData)
            {
                // Matching groups keep their order in TransformData.SampleData, and a sample of
                // any other type is skipped.
                if (sampleIds.Contains(sampleGroupInfo.Sample.TypeId))
                {
                    yield return sampleGroupInfo;
                }
            }
        }
    }
}
