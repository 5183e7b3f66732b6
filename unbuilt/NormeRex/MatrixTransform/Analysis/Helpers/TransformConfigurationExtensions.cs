/*
 * Turns a sample type setting, either a comma-separated string or null, into sample type ids. When
 * the setting is null, two flags choose among no ids, all layout ids and used ids.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    public static class TransformConfigurationExtensions
    {
        public static IEnumerable<int> ResolveSampleTypes(this string types, Layout layout, bool treatNullAsEmpty = false, bool addUnusedSampleTypes = false)
        {
            // treatNullAsEmpty takes priority over addUnusedSampleTypes. With neither flag set,
            // null yields only the ids the layout actually uses.
            if (types == null)
            {
                if (treatNullAsEmpty)
                {
                    return Enumerable.Empty<int>();
                }

                if (addUnusedSampleTypes)
                {
                    return layout.SampleTypeIds;
                }

                return layout.UsedSampleTypeIds;
            }

            return types.ReadCsvToInts();
        }
    }
}
