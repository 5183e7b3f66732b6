/*
 * Header definition whose matches become analyte name data models. Each model carries the header
 * text, the given zIndex, and the region and reporter numbers captured from the match.
 */
using System.Text.RegularExpressions;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders
{
    public class AnalyteNameHeader : AnalyteSupportedHeaderBase
    {
        public AnalyteNameHeader(string recognitionPattern, bool isRequiredForCompatibility = false)
            : base(recognitionPattern, isRequiredForCompatibility)
        {
        }

        protected override IDataModel CreateDataModel(string header, int zIndex, Match match)
        {
            return new AnalyteNameDataModel(header, zIndex, GetRegionIndex(match), GetReporterIndex(match));
        }
    }
}
