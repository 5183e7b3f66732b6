/*
 * Assigns a dilution factor to each sample of the configured sample types and hands it to the
 * factor transform base, one z position at a time. ValidateSettings must run first so that the
 * settings are loaded. ApplyCustomSettings then spreads the CSV factors over the samples, type by
 * type and group by group, and fills the dictionary that GetFactor and the report column read. Any
 * sample left without a factor uses 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Transforms
{
    public sealed class DilutionFactors : FactorTransformBase
    {
        #region Fields and Properties

        private TransformSettingsDilutionFactors TransformSettings { get; set; }

        /// <summary>
        /// Filled only by ApplyCustomSettings, which clears it first, so the lookups reflect the
        /// latest settings.
        /// </summary>
        readonly Dictionary<SampleInfo, double> _factorsBySample = new Dictionary<SampleInfo, double>();

        #endregion

        #region Constructors

        public DilutionFactors(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        #endregion

        #region Methods

        protected override double? GetFactor(int zPositionIndex)
        {
            // Looks up the sample at the z position; a sample with no mapped factor is logged and
            // gets the default 1.
            SampleInfo categoryInfo = GetSample(zPositionIndex);
            if (_factorsBySample.ContainsKey(categoryInfo))
            {
                return _factorsBySample[categoryInfo];
            }

            /* If the current concentration data is not in the Factors dictionary, return 1 and write a note out to the calculation log.  */
            if (!_factorsBySample.ContainsKey(categoryInfo))
            {
                CurrentLog.Write("Factor is not specified. Using the default factor 1.");
            }
            return 1f;
        }

        protected override IEnumerable<IReportContent> GetReportContent()
        {
            // With no configured report items, the base class decides the report content.
            if (Transform.ReportContent?.Item == null)
            {
                return base.GetReportContent();
            }

            return Transform.ReportContent.Item
                .Where(x => x.Type == TransformContentItemType.FactorColumn)
                .Select(ReportContentSelector).ToList();
        }

        private TransformReportContentColumn ReportContentSelector(TransformContentItem item)
        {
            TransformReportContentColumn column = new TransformReportContentColumn(item.Id, item.Name);
            // Adds one value per sample group in layout order. The value is 1 when the sample has
            // no factor or its type is not in UsedTypes, and invariant culture keeps '.' as the
            // decimal separator.
            foreach (SampleInfo sample in LayoutDetails.SampleGroups(ZLayoutContainerIndex).ToList())
            {
                double factor;
                if (_factorsBySample.ContainsKey(sample) && 
                    UsedTypes.Contains(sample.TypeId))
                {
                    factor = _factorsBySample[sample];
                }
                else
                {
                    factor = 1f;
                }
                column.Values.Add(factor.ToString(CultureInfo.InvariantCulture));
            }
            return column;
        }

        protected override bool ValidateSettings(out string errorMessage)
        {
            if (!ValidateSettingsOfType<TransformSettingsDilutionFactors>(out errorMessage))
            {
                return false;
            }

            // Assigned only after the type check succeeds, so later steps see settings of the
            // expected type.
            TransformSettings = Transform.Settings?.Item as TransformSettingsDilutionFactors;

            return true;
        }

        protected override void ApplyCustomSettings(IMatrix<double>[] inputMatrices)
        {
            List<int> levelTypes = LayoutDetails.ResolveSampleTypes(TransformSettings?.Types)
                .ToList();

            // Factors are consumed strictly in CSV order; their positions line up with types in
            // levelTypes order, then group number.
            double[] factors = (TransformSettings?.Factors).ReadCsvToDoubles();
            
            var samples = LayoutDetails.SampleGroups(ZLayoutContainerIndex).ToList();
            _factorsBySample.Clear();
            // Running start of the current type's factors; each handled type moves it past all of
            // that type's positions.
            int containerIndexOffset = 0;
            foreach (int typeId in levelTypes) 
            {
                // Skips types that have no sample in this container.
                if (!samples.All(x => x.TypeId != typeId))
                {
                    var containerIndex = UsePlexContainers ? 0 : LayoutDetails.GetAbsoluteZGroupIndex(ZContainerIndex, samples.FirstOrDefault(x => x.TypeId == typeId)); // presumes the same samples are applied to each plex, which isn't always the case
                    int currentIndex = containerIndexOffset + containerIndex;
                    int maxGroup = samples.Where(x => x.TypeId == typeId).Select(x => x.Group).Max();
                    // Groups are numbered from 1. The loop also stops when the factors run out:
                    // with maxGroup 3, start 0 and two factors, groups 1 and 2 get factors[0] and
                    // factors[1], and group 3 stays at the default 1.
                    for (int i = 1; i <= maxGroup && currentIndex < factors.Length; i++, currentIndex++)
                    {
                        // Every sample in the group gets the same factor. Add throws on a
                        // duplicate key, so the Clear above is needed when settings are applied
                        // again.
                        samples.Where(x => x.TypeId == typeId && x.Group == i).ToList().ForEach(x => _factorsBySample.Add(x, factors[currentIndex]));
                    }
                    int numPlexes = UsePlexContainers ? 1 : Containers.NumContainers;
                    // Advances by LayoutDetails.CountTotal for the type across all containers, or
                    // one when plex containers are used.
                    containerIndexOffset += LayoutDetails.CountTotal(typeId, numPlexes);
                }
            }
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            // Shows type names and the raw factor string rather than the per-sample mapping.
            IEnumerable<int> resolvedTypes = LayoutDetails.ResolveSampleTypes(TransformSettings.Types, true);
            yield return "Factored Samples: " + FormatSettingStringValue((resolvedTypes?.ToArray()?.Select(i => LayoutDetails.Types[i].Name) ?? Array.Empty<string>()).ConvertToCsv());
            yield return "Factors: " + FormatSettingStringValue(TransformSettings.Factors);
        }

        #endregion
    }
}
