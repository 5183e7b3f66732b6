/*
 * Header definition whose matches become plate name data models, built from the header text and
 * zIndex alone and ignoring the match's groups.
 */
using System.Text.RegularExpressions;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders
{
    public class PlateNameHeader : SupportedHeaderBase
    {
        public PlateNameHeader(string recognitionPattern, bool isRequiredForCompatibility = false)
            : base(recognitionPattern, isRequiredForCompatibility)
        {
        }

        protected override IDataModel CreateDataModel(string header, int zIndex, Match match)
        {
            return new PlateNameDataModel(header, zIndex);
        }
    }
}
