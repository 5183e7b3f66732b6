/*
 * Reads the channel count from row index 3 and the cycle or interval count from row index 4 of the
 * first column, and returns invalid properties when either label is missing.
 */
using System.Text.RegularExpressions;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.SELVOVAN
{
    internal class PropertiesParser : ParserBase
    {
        private const string ChannelsKey = nameof(MeasurementsProperties.Channels);
        private const string IntervalsKey = nameof(MeasurementsProperties.Intervals);
        private const string CyclesKey = nameof(MeasurementsProperties.Cycles);

        private const string ChannelsRegex = @"^No. of Channels / Multichromatics:\s*(?<Channels>\d+)$";
        /// <summary>
        /// Matches either the intervals label or the cycles label; the group for the absent one is
        /// empty, so ParseIntOrDefault turns it into 0.
        /// </summary>
        private const string CyclesIntervalsRegex = @"^(No\. of Intervals:\s*(?<Intervals>\d+))|(No\. of Cycles:\s*(?<Cycles>\d+))$";

        public PropertiesParser(Worksheet worksheet) : base(worksheet)
        { }

        public MeasurementsProperties Parse()
        {
            // The || short-circuits, so row 4 is not read when row 3 fails; the out values are
            // passed to the constructor in its channels, cycles, intervals order.
            if (!TryGetChannels(out var channels) || !TryGetCyclesOrIntervals(out var intervals, out var cycles))
            {
                return MeasurementsProperties.Invalid;
            }

            return new MeasurementsProperties(channels, cycles, intervals);
        }

        private bool TryGetChannels(out int channels)
        {
            channels = 0;

            var match = Regex.Match(ReadValue(3, 0), ChannelsRegex);
            if (!match.Success)
            {
                return false;
            }

            // The group holds only digits, so the fallback 0 is used only when the number
            // overflows Int32.
            channels = ParseIntOrDefault(match.Groups[ChannelsKey].Value);
            return true;
        }

        private bool TryGetCyclesOrIntervals(out int intervals, out int cycles)
        {
            intervals = cycles = 0;

            var match = Regex.Match(ReadValue(4, 0), CyclesIntervalsRegex);
            if (!match.Success)
            {
                return false;
            }

            intervals = ParseIntOrDefault(match.Groups[IntervalsKey].Value);
            cycles = ParseIntOrDefault(match.Groups[CyclesKey].Value);
            return true;
        }
    }
}
