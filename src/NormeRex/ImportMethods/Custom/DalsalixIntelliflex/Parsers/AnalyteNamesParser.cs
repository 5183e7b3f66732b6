/*
 * Turns analyte name data models into AnalyteName values, each pairing a model's region index with
 * its text value. There is one output per input, in the same order, and the projection is deferred
 * until enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Parsers
{
    internal class AnalyteNamesParser
    {
        public IEnumerable<AnalyteName> Parse(IEnumerable<AnalyteNameDataModel> analyteNameDataModels)
        {
            return analyteNameDataModels.Select(GetAnalyteName);
        }

        private AnalyteName GetAnalyteName(AnalyteNameDataModel analyteNameRawMatrix)
        {
            var name = analyteNameRawMatrix.Value;

            return new AnalyteName(analyteNameRawMatrix.RegionUIndex, name);
        }
    }
}
