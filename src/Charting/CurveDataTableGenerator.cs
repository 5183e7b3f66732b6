/*
 * Builds one concentration report content for a standard curve from the transform data's sample
 * groups. GenerateReportContents collects every sample group whose type id equals either the
 * standard type or the zero type from the transform settings. It turns each group into a sample
 * reference that lists its replicates' positions, then hands the list to the content factory with
 * the processor data, current transform and stored container index. Filtering and reference
 * building are lazy iterators that run only when the list is materialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    internal class CurveDataTableGenerator : IReportContentGenerator
    {
        private readonly TransformReportGenerator<StandardCurveFitSettings> _context;
        private readonly ITransformData _transformData;
        /// <summary>
        /// Passed unchanged to CreateConcentrationContent; the constructor accepts any int without
        /// checking it.
        /// </summary>
        private readonly int _zContainerIndex;

        public CurveDataTableGenerator(TransformReportGenerator<StandardCurveFitSettings> context, ITransformData transformData, int zContainerIndex)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _transformData = transformData ?? throw new ArgumentNullException(nameof(transformData));
            _zContainerIndex = zContainerIndex;
        }

        private TransformReportGenerator<StandardCurveFitSettings> Context
        {
            get { return _context; }
        }

        private ITransformData TransformData
        {
            get { return _transformData; }
        }

        private int ZContainerIndex
        {
            get { return _zContainerIndex; }
        }

        /// <summary>
        /// As an iterator this runs nothing until the caller enumerates it, and then yields exactly
        /// one content.
        /// </summary>
        public IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {
            CurveDataReportContent content = CurveDataReportContent.CreateConcentrationContent(
                Context.ProcessorData,
                GetSampleReferences().ToList(),
                Context.CurrentTransform,
                ZContainerIndex);
            content.ID = contentItem.Id;
            yield return content;
        }

        private IEnumerable<ISampleReference> GetSampleReferences()
        {
            foreach (SampleGroupInfo group in GetStandardAndZeroGroups())
            {
                yield return CreateSampleReference(group);
            }
        }

        private ISampleReference CreateSampleReference(SampleGroupInfo group)
        {
            // Each replicate adds one position pair, so a group with no replicates still produces
            // a reference, with an empty position sequence.
            IEnumerable<PositionReference> positions = group.Data.Select(
                replicate => new PositionReference(replicate.ZPositionIndex, replicate.ZContainerIndex));
            return SampleReference.FromConcentration(group.Sample, group.Parameter, positions);
        }

        private IEnumerable<SampleGroupInfo> GetStandardAndZeroGroups()
        {
            int[] typeIds = new int[2];
            typeIds[0] = Context.TransformSettings.StandardType;
            typeIds[1] = Context.TransformSettings.ZeroType;
            // Contains only tests membership, so if the standard and zero types are equal, each
            // matching group is still returned once.
            return GetSampleGroupsOfTypes(typeIds);
        }

        private IEnumerable<SampleGroupInfo> GetSampleGroupsOfTypes(int[] typeIds)
        {
            foreach (SampleGroupInfo group in TransformData.SampleData)
            {
                if (typeIds.Contains(group.Sample.TypeId))
                {
                    yield return group;
                }
            }
        }
    }
}
