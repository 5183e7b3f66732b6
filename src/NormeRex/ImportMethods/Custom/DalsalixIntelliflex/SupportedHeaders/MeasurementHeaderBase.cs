/*
 * Header definition whose matches become measurement data models. Each model keeps the full
 * header, a short name with the region prefix removed, and the captured region and reporter
 * numbers.
 */
using System.Text.RegularExpressions;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Utility;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders
{
    public class MeasurementHeaderBase : AnalyteSupportedHeaderBase
    {
        public MeasurementHeaderBase(string recognitionPattern, bool isRequiredForCompatibility = false) :
            base(recognitionPattern, isRequiredForCompatibility)
        {
        }

        protected override IDataModel CreateDataModel(string header, int zIndex, Match match)
        {
            return new MeasurementDataModel(GetShortName(header), header, zIndex, GetRegionIndex(match), GetReporterIndex(match));
        }

        private string GetShortName(string header)
        {
            // Removes every region prefix followed by a space, ignoring case, so "R3: RP1 Median"
            // becomes "RP1 Median".
            return Regex.Replace(header, Utility.Constants.RegionRegExPattern + " ", string.Empty, RegexOptions.IgnoreCase);
        }
    }
}
