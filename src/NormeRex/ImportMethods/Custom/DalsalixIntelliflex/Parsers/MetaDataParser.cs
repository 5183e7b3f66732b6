/*
 * Turns metadata models into MetaData entries through MetaDataHelper, one per model and in order.
 * Trailing whitespace is trimmed from each name, so "Plate ID  " becomes "Plate ID".
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Parsers
{
    internal class MetaDataParser
    {
        public IEnumerable<MetaData> Parse(IEnumerable<MetaDataModel> metaDataModels)
        {
            return metaDataModels.Select(GetMetaData);
        }

        private MetaData GetMetaData(MetaDataModel metaDataModel)
        {
            return MetaDataHelper.Create(metaDataModel.Name.TrimEnd(), metaDataModel.Value);
        }
    }
}
