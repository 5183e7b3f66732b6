/*
 * Reads a configuration's sample id types as integers, parsing the CSV text with the invariant
 * culture and returning null when it is null or empty.
 */
using System;
using System.Globalization;

namespace NormeRex.Data.Assays
{
    public static class ConfigParametersExtensions
    {
        public static int[] GetSampleIdsTypes(this ConfigParameters parameters)
        {
            var sampleIdsTypes = parameters.SampleIdsTypes;
            return !String.IsNullOrEmpty(sampleIdsTypes) ? sampleIdsTypes.ReadCsvToInts(CultureInfo.InvariantCulture) : null;
        }
    }
}
