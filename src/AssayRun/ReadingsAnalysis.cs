using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AssayRun
{
    /// <summary>
    /// Reads the run's readings text (the run details' RawData Contents in grid mode): the values of
    /// one plate separated by spaces, tabs or line ends; with several plates each plate's values
    /// follow a "Plate N" header line (as the legacy software's Calculator (unbuilt/MantaNetPla/Calculator.cs) writes them).
    /// </summary>
    public static class ReadingsAnalysis
    {
        static readonly char[] Separators = { ' ', '\t', ',', ';' };

        /// <summary>
        /// One array of endpoint values a plate, in reading order. A value that is not a number (an
        /// unread well) is NaN and sets anyEndpointUnread.
        /// </summary>
        public static List<double[]> ExtractPlatesDataAsEndpoint(string contents, out bool anyEndpointUnread)
        {
            anyEndpointUnread = false;
            var plates = new List<List<double>>();
            List<double> current = null;
            foreach (var line in (contents ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var trimmed = line.Trim();
                if (trimmed.Length == 0)
                    continue;
                if (trimmed.StartsWith("Plate", StringComparison.OrdinalIgnoreCase))
                {
                    current = new List<double>();
                    plates.Add(current);
                    continue;
                }
                if (current == null)
                {
                    current = new List<double>();
                    plates.Add(current);
                }
                foreach (var token in trimmed.Split(Separators, StringSplitOptions.RemoveEmptyEntries))
                {
                    double value;
                    if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        value = double.NaN;
                        anyEndpointUnread = true;
                    }
                    current.Add(value);
                }
            }
            return plates.Select(x => x.ToArray()).ToList();
        }

        /// <summary>
        /// Kinetic readings by cycle: each plate's values are its cycles one after the other, each
        /// cycle a whole layout (layoutWidth x layoutHeight values in reading order). One list of
        /// cycle values a well, a plate; a well with no value read in any cycle is null.
        /// </summary>
        public static List<List<double>[]> ExtractPlatesDataAsKineticCycle(int layoutWidth, int layoutHeight, string contents)
        {
            bool anyUnread;
            int numWells = layoutWidth * layoutHeight;
            var result = new List<List<double>[]>();
            foreach (var plate in ExtractPlatesDataAsEndpoint(contents, out anyUnread))
            {
                if (numWells == 0 || plate.Length % numWells != 0)
                    throw new InvalidProgramException(string.Format("The kinetic readings ({0} values) are not whole cycles of {1} wells", plate.Length, numWells));
                int numCycles = plate.Length / numWells;
                var wells = new List<double>[numWells];
                for (int well = 0; well < numWells; well++)
                {
                    var cycles = new List<double>();
                    for (int cycle = 0; cycle < numCycles; cycle++)
                        cycles.Add(plate[cycle * numWells + well]);
                    wells[well] = cycles.All(double.IsNaN) ? null : cycles;
                }
                result.Add(wells);
            }
            return result;
        }

        /// <summary>
        /// Paired points: the values are read in pairs, X then Y.
        /// </summary>
        public static void SplitAsXYDoubles(string contents, out double[] x, out double[] y)
        {
            bool anyUnread;
            var values = ExtractPlatesDataAsEndpoint(contents, out anyUnread).SelectMany(v => v).ToArray();
            if (values.Length % 2 != 0)
                throw new InvalidProgramException("The paired points do not have a Y value for each X value");
            x = values.Where((v, i) => i % 2 == 0).ToArray();
            y = values.Where((v, i) => i % 2 == 1).ToArray();
        }
    }
}
