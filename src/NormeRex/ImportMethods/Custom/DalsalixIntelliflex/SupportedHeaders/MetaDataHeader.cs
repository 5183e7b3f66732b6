/*
 * Header definition whose matches become metadata models holding only the header text and zIndex.
 * The regex match itself is not used.
 */
using System.Text.RegularExpressions;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders
{
    public class MetaDataHeader : SupportedHeaderBase
    {
        public MetaDataHeader(string recognitionPattern, bool isRequiredForCompatibility = false)
            : base(recognitionPattern, isRequiredForCompatibility)
        {
        }

        protected override IDataModel CreateDataModel(string header, int zIndex, Match match)
        {
            return new MetaDataModel(header, zIndex);
        }
    }
}
