/*
 * Groups measurement models by region index and yields one MeasurementContainer per region, in
 * order of first appearance. Each model's string values become a list of doubles stored under the
 * model's short name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Data.Import;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Parsers
{
    internal class MeasurementsParser
    {
        public IEnumerable<MeasurementContainer> Parse(IEnumerable<MeasurementDataModel> measurementDataModels)
        {
            return measurementDataModels.GroupBy(x => x.RegionUIndex)
                                        .Select(x => new MeasurementContainer(x.Key, x.Select(ParseRawMatrix)));
        }

        private MeasurementMatrix ParseRawMatrix(MeasurementDataModel rawRawMatrix)
        {
            var contents = new List<double>();

            foreach (string value in rawRawMatrix.Values)
            {
                // Parsing uses the invariant culture with NumberStyles.Float: "1.5e3" becomes
                // 1500, but "1,5" fails. The resulting error names the full header rather than the
                // short name.
                if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double floatValue))
                {
                    throw new CustomImportMessageException(rawRawMatrix.RawName + " contains invalid data \"" + value + "\".");
                }

                contents.Add(floatValue);
            }

            return new MeasurementMatrix(rawRawMatrix.Name, contents);
        }
    }
}
