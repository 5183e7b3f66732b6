/*
 * Scales each position's value by a dilution factor chosen for its sample and writes those factors
 * into report sample tables. ValidateSettings must run first: it fills _factors from the settings'
 * sample types and CSV factor list. Calculator and GetSampleTableColumn then read that map and
 * treat any sample without an entry as factor 1. Factors are read in type order, group by group,
 * and each type takes up as many slots as GetMaxCountOfType reports.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Layout.Normalization;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.ReportContents;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    public class DilutionFactors : ForEachPositionTransformBase
    {
        /// <summary>
        /// Filled only by ValidateSettings and keyed by the SampleInfo that GetSample returns for a
        /// position.
        /// </summary>
        private readonly Dictionary<SampleInfo, double> _factors = new Dictionary<SampleInfo, double>();

        public DilutionFactors(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        #region NonPublic Methods
        protected override Point1D<double> Calculator(int positionIndex, Point1D<double> point)
        {
            // positionIndex is zero-based while GetPositionId takes a one-based number, hence the
            // + 1.
            string positionId = LayoutDetails.GetPositionId((uint)(positionIndex + 1));
            SampleInfo sampleInfo = GetSample(positionIndex);
            double factor = _factors.ContainsKey(sampleInfo) ? _factors[sampleInfo] : 1;
            string sampleName = GetSampleName(sampleInfo);
            if (!_factors.ContainsKey(sampleInfo))
            {
                Logger.WriteCalculationLog(
                   String.Format("Factor for position {0} {1} is not specified. Default factor is 1.", positionId, sampleName),
                   Logger.AnalysisLoggerLevel.Detailed);
            }
            // For example an input of 5 with factor 2 gives 10; a missing factor leaves the value
            // unchanged.
            double value = point.Value * factor;
            Logger.WriteCalculationLog(
               String.Format("Position {0} {1} input value = {2}, multiplied by {3} = {4}",
                             positionId, sampleName,
                             point.Value, factor, value),
               Logger.AnalysisLoggerLevel.Detailed);
            return new Point1D<double>(value, false);
        }

        protected override IEnumerable<Analysis.ReportContents.IReportContent> GetReportContent()
        {
            // When items exist, only SampleTable items yield content, one factor column each, so
            // items of other types alone give an empty list; with no items the base content is
            // used.
            if (Transform.ReportContent?.Item != null)
            {
                return Transform.ReportContent.Item.
                    Where(content => content.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.SampleTable).
                     Select(content => GetSampleTableColumn(content.Id)).ToList();
            }
            return base.GetReportContent();
        }

        private SampleTableColumn GetSampleTableColumn(string contentId)
        {
            var column = new SampleTableColumn(contentId);
            var unusedTypes = GetUnusedTypes().ToList();

            foreach (var sample in LayoutDetails.SampleGroups(ContainerIndex).ToList())
            {
                // Samples whose type is among the unused types report 1 even if a factor was
                // assigned, as do samples with no entry.
                double value = _factors.ContainsKey(sample) && !unusedTypes.Contains(sample.TypeId)
                    ? _factors[sample] : 1;
                // Invariant culture keeps the decimal separator a period whatever the machine's
                // locale.
                column.Values.Add(value.ToString(CultureInfo.InvariantCulture));
            }

            return column;
        }

        protected override bool ValidateSettings()
        {
            if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsDilutionFactors>())
            {
                return false;
            }

            MatrixTransformAnalysisTransformsTransformSettingsDilutionFactors dilutionFactorsSettings =
            Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsDilutionFactors;

            var types = (dilutionFactorsSettings?.Types).ResolveSampleTypes(LayoutDetails).ToList();

            var factors = (dilutionFactorsSettings?.Factors).ReadCsvToDoubles();

            var samples = LayoutDetails.SampleGroups(ContainerIndex).ToList();
            // Cleared so that a repeated validation rebuilds the map rather than adding to it.
            _factors.Clear();
            int absoluteFactorIndex = 0;

            for (int i = 0; i < types.Count; i++)
            {

                // A type with no sample on this container is skipped without advancing
                // absoluteFactorIndex.
                if (samples.All(x => x.TypeId != types[i]))
                {
                    continue;
                }

                // With plex containers each type starts at its first slot; otherwise the offset is
                // the GetAbsoluteZGroupIndex result for the type's first sample on this plate.
                int absoluteSampleIndex = UsePlexContainers ? 0
                    : LayoutDetails.GetAbsoluteZGroupIndex(PlateIndex,
                        samples.FirstOrDefault(x => x.TypeId == types[i]));

                int absoluteFactorIndex1 = absoluteFactorIndex + absoluteSampleIndex;

                int maxGroupNum = samples.Where(x => x.TypeId == types[i]).Select(x => x.Group).Max();

                // Example: factors 2,4,8,16, absoluteFactorIndex 0, offset 2 and maxGroupNum 3
                // give groups 1 and 2 the factors 8 and 16; index 4 is past the list, so group 3
                // keeps the default 1.
                for (int groupIndex = 1; groupIndex <= maxGroupNum && absoluteFactorIndex1 < factors.Length; groupIndex++, absoluteFactorIndex1++)
                {
                    samples.Where(x => x.TypeId == types[i] && x.Group == groupIndex).ToList().
                        ForEach(x => _factors.Add(x, factors[absoluteFactorIndex1]));
                }

                // Advances by the type's full slot count rather than by the groups seen here, so
                // the next type's factors start after this type's range.
                absoluteFactorIndex += GetMaxCountOfType(types[i]);
            }
            return true;
        }

        public int GetMaxCountOfType(int sampleTypeId)
        {
            int result = 0;
            // For control types or plex containers the count comes from the first plate having any
            // group of the type; otherwise counts of all plates are summed. Example: 2 groups on
            // each of 3 plates gives 2 or 6; no groups anywhere gives 0.
            if (LayoutDetails.GetSampleType(sampleTypeId).GetSampleTypeInherentTypeOrDefault() == InherentType.Control || UsePlexContainers)
            {
                for (int i = 0; i < PlatesCount; i++)
                {
                    result = LayoutDetails.GetCorrespondingContainer(i).NumGroupsOfTypeId(sampleTypeId);
                    if (result > 0)
                    {
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < PlatesCount; i++)
                {
                    Container container = LayoutDetails.GetCorrespondingContainer(i);
                    result += container.NumGroupsOfTypeId(sampleTypeId);
                }
            }
            return result;
        }

        #endregion
    }
}
