/*
 * Parses a single-line scan header into X and Y index arrays plus a units string. Parse puts
 * "Indices " in front of the text, matches it against a culture-specific pattern and requires both
 * index groups. It then builds each axis from whichever notation matched: a bare count, a
 * start/step/count range or an explicit list. All numbers are read with the culture given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using App;

namespace NormeRex.Data.Persistence
{
    public class ScanMatrixHeaderParser
    {
        private readonly CultureInfo cultureInfo;

        public ScanMatrixHeaderParser(CultureInfo cultureInfo)
        {
            this.cultureInfo = cultureInfo;
        }

        private CultureInfo CultureInfo
        {
            get { return cultureInfo; }
        }

        public ScanMatrixHeader Parse(string rawHeader)
        {
            // Matching runs on the header with "Indices " in front of it, not on rawHeader as
            // given.
            String sanitizedHeader = "Indices " + rawHeader;
            // A new Regex is built on every call from the pattern for the culture.
            Regex regex = CreateScanHeaderPattern();
            Match match = regex.Match(sanitizedHeader);

            CheckMatch(match);

            double[] xIndices = ParseIndices(match.Groups, "X");
            double[] yIndices = ParseIndices(match.Groups, "Y");
            string units = ParseUnits(match.Groups);

            var header = new ScanMatrixHeader(xIndices, yIndices, units);

            return header;
        }

        private Regex CreateScanHeaderPattern()
        {
            return new Regex(RawDataParser.FindSingleLinePattern(CultureInfo));
        }

        private void CheckMatch(Match match)
        {
            // Only the overall X and Y groups are checked here; which notation matched is decided
            // per axis in ParseIndices.
            if (!match.Groups["XIndices"].Success || !match.Groups["YIndices"].Success)
            {
                throw new PmcParserException(
                        "The input does not contain a valid data, 'X' and 'Y' indices expected.",
                        FailureHolder.Failure);
            }
        }

        private double[] ParseIndices(GroupCollection groups, string groupNameParameter)
        {
            Group indicesSingleNumberRange = groups[groupNameParameter + "SingleNumericRange"];
            Group indicesRngGrp = groups[groupNameParameter + "IndicesRange"];
            Group indicesArrGrp = groups[groupNameParameter + "IndicesArray"];

            // The notations are tested in this order, so if more than one group succeeded, a bare
            // count wins over a range and a range wins over a list.
            if (indicesSingleNumberRange.Success)
                return ParseIndicesSequentialRange(indicesSingleNumberRange.Value);
            if (indicesRngGrp.Success)
                return ParseIndicesFixedRange(groups, groupNameParameter).ToArray();
            if (indicesArrGrp.Success)
                return ParseIndicesArray(indicesArrGrp.Value);

            throw new PmcParserException("The input does not contain a valid data. 'X' and 'Y' indices expected.",
                FailureHolder.Failure);
        }

        private double[] ParseIndicesSequentialRange(string rawNumber)
        {
            double dCount;

            try
            {
                dCount = ConvertToDouble(rawNumber);
            }
            catch (Exception)
            {
                throw new PmcParserException("The input does not contain a valid data. " +
                                                "Indices can contain numbers only.", FailureHolder.Failure);
            }

            // Convert.ToInt32 rounds to the nearest integer with ties to even, so "2.5" gives 2
            // and "3.7" gives 4; a count of "5" then yields 1, 2, 3, 4, 5.
            int count = Convert.ToInt32(dCount);

            // Zero and negative counts are rejected, so this notation always yields at least one
            // index.
            if (count < 1)
            {
                throw new PmcParserException("The input does not contain a valid data. " +
                                            "The sequential notation of indices can not be less than 0.",
                                             FailureHolder.Failure);
            }

            return Enumerable.Range(1, count).Select(c => (double)c).ToArray();
        }

        /// <summary>
        /// This is a lazy sequence that ParseIndices turns into an array at once. A malformed
        /// start, step or count therefore throws there as double.Parse's FormatException, not as
        /// PmcParserException.
        /// </summary>
        private IEnumerable<double> ParseIndicesFixedRange(GroupCollection groups, string groupNameParameter)
        {
            double start = ConvertToDouble(groups[groupNameParameter + "Start"].Value);

            Group stepGrp = groups[groupNameParameter + "Step"];
            
            // A missing step defaults to 1; for example, start 0.5 with count 3 gives 0.5, 1.5,
            // 2.5.
            double step = ConvertToDouble(stepGrp.Success ? stepGrp.Value : 1.ToString());

            double count = ConvertToDouble(groups[groupNameParameter + "Count"].Value);

            double currVal = start;

            // Count stays a double, so a fractional count rounds up (2.5 yields three values), and
            // a count of zero or less yields an empty array.
            for (int i = 0; i < count; i++)
            {
                yield return currVal;
                // Each value is the previous value plus step, so the results come from repeated
                // addition rather than from start + i * step.
                currVal += step;
            }
        }

        private double[] ParseIndicesArray(string rawArray)
        {
            try
            {
                // The list text is split as CSV using the same culture, and any failure, including
                // a non-numeric item, becomes a PmcParserException.
                return CsvFormatter.ReadCsvToDoubles(rawArray, CultureInfo).ToArray();

            }
            catch (Exception)
            {
                throw new PmcParserException("The input does not contain a valid data. " +
                                                "Indices can contain numbers only.", FailureHolder.Failure);

            }
        }

        private string ParseUnits(GroupCollection groups)
        {
            Group unitsGroup = groups["Units"];

            // Units are optional; when the group is absent the result is an empty string rather
            // than null.
            return unitsGroup.Success ? unitsGroup.Value : string.Empty;
        }


        /// <summary>
        /// Culture-aware parse shared by all three notations. It throws on malformed text, and only
        /// the count and list paths wrap that exception.
        /// </summary>
        private double ConvertToDouble(string text)
        {
            return double.Parse(text, CultureInfo);
        }
    }
}
