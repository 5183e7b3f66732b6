using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using App;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence
{
    /// <summary>
    /// PMC Field data parser.
    /// </summary>
    public static class PmcFieldDataParser
    {
        /// <summary>
        /// Pattern of a line holding a position and its value.
        /// </summary>
        private const string GROUP_PATTERN = @"[a-zA-Z]+[1-9][0-9]*\s";

        /// <summary>
        /// Parses the PMC field data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="measurements">The model.</param>
        /// <param name="positionsCount">The positions count.</param>
        /// <returns>FieldContainers.</returns>
        /// <exception cref="System.ArgumentException">Empty input data.</exception>
        public static FieldContainers Parse(string data, SupportedMeasurements measurements, int positionsCount = -1)
        {
            // Check.
            if (data == null || !data.Any())
                throw new ArgumentException("Input data is " + (data == null ? "null" : "empty"));

            // Defaults give a 96-position plate of 8 rows by 12 columns when no measurement layout
            // is supplied.
            int height = 8;
            int width = 12;
            var isRack = false;
            if (measurements != null)
            {
                isRack = measurements.IsRack;
                height = measurements.Height;
                width = measurements.Width;
            }

            var rawDataParser = new RawDataParser(CultureInfo.InvariantCulture);

            var fieldNames = new List<string>();
            var containers = new List<Container<string>>();
            // Input may arrive percent-encoded, so it is unescaped before splitting; trimming
            // keeps leading or trailing blank lines out.
            data = Uri.UnescapeDataString(data).Trim();
            // Splitting on both CR and LF with empty entries removed treats CRLF, LF and blank
            // lines alike.
            using (var linesEnumerator = data.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).AsEnumerable().GetEnumerator())
            {
                var hasMoreLines = linesEnumerator.MoveNext();
                while (hasMoreLines)
                {
                    // Skip container keyword lines
                    bool atEnd = false;
                    // Consecutive keyword lines are skipped together; if the text ends inside
                    // them, no further container is started.
                    while (rawDataParser.DetectContainerKeyword(linesEnumerator.Current))
                    {
                        // If no more lines exist, stop the iteration
                        if (!linesEnumerator.MoveNext())
                        {
                            atEnd = true;
                            break;
                        }
                    }
                    if (atEnd)
                    {
                        break;
                    }
                    // A positions count of -1 means the full plate, for example 8 * 12 = 96
                    // positions.
                    var matrices = GetMatrices(
                        linesEnumerator,
                        measurements,
                        fieldNames,
                        height,
                        width,
                        rawDataParser,
                        ref hasMoreLines,
                        isRack, positionsCount == -1 ? width * height : positionsCount);
                    var container = new Container<string>(matrices);
                    containers.Add(container);
                }
            }

            // Input made only of keyword lines yields no container and is rejected here.
            if (!containers.Any())
            {
                throw new ArgumentException("Container is empty");
            }

            // Field names are passed as null rather than an empty list when no header row was
            // seen.
            return new FieldContainers(
                containers,
                fieldNames.Count > 0 ? fieldNames : null);
        }

        /// <summary>
        /// Gets the matrices from enumerator.
        /// </summary>
        /// <param name="linesEnumerator">The lines enumerator.</param>
        /// <param name="measurements">The model.</param>
        /// <param name="fieldNames">The field names.</param>
        /// <param name="height">The height.</param>
        /// <param name="width">The width.</param>
        /// <param name="rawDataParser">The raw data parser.</param>
        /// <param name="hasMoreLines">Set to <c>false</c> when the lines are exhausted.</param>
        /// <param name="isRack">Indicates whether the matrix contains rack field data.</param>
        /// <param name="positionsCount">The positions count.</param>
        /// <returns>List&lt;Matrix1D&lt;System.String&gt;&gt;.</returns>
        /// <exception cref="PmcParserException">
        /// Data is not compatible with supported measurements
        /// </exception>
        private static List<Matrix1D<string>> GetMatrices(
            IEnumerator<string> linesEnumerator,
            SupportedMeasurements measurements,
            List<string> fieldNames,
            int height,
            int width,
            RawDataParser rawDataParser,
            ref bool hasMoreLines,
            bool isRack,
            int positionsCount)
        {
            var matrices = new List<Matrix1D<string>>();
            // For racks this width only grows as higher positions are seen, so later matrices are
            // at least as wide as earlier ones.
            int rackWidth = positionsCount;

            var readMatrices = true;
            while (readMatrices)
            {
                // A header row
                if (!Regex.IsMatch(linesEnumerator.Current, GROUP_PATTERN))
                {
                    // Every non-position line is taken as a field name, so field names accumulate
                    // across all containers.
                    fieldNames.Add(linesEnumerator.Current);

                    // Check end
                    if (!linesEnumerator.MoveNext())
                    {
                        // A header as the last line still yields an empty matrix of the current
                        // width, so the field name keeps a matching matrix.
                        matrices.Add(GetMatrixWith(rackWidth));
                        hasMoreLines = false;
                        break;
                    }
                }

                // Matrix content
                var positions = new Dictionary<int, Position1D<string>>();
                // A keyword line that also looks like a position line ends the matrix instead of
                // being read as data.
                while (Regex.IsMatch(linesEnumerator.Current, GROUP_PATTERN) && !rawDataParser.DetectContainerKeyword(linesEnumerator.Current))
                {
                    // Position number
                    var delimiterIndex = Regex.Match(linesEnumerator.Current, @"\s").Index;
                    // Each position line must contain a whitespace character, which the pattern
                    // guarantees because it requires a trailing whitespace character.
                    var positionString = linesEnumerator.Current.Substring(0, delimiterIndex);
                    var positionNum = isRack
                        ? PositionHelpers.ToPositionNumRack(positionString, width)
                        : PositionHelpers.ToPositionNum(positionString, width, height);

                    // Value
                    var value = linesEnumerator.Current.Remove(0, delimiterIndex + 1);
                    // The matrix index selects the expected field type; more matrices than the
                    // layout lists would index past its end.
                    var fieldType = measurements?.FieldMatrices[matrices.Count].FieldType;
                    if (fieldType == MatrixFieldType.Numeric)
                    {
                        value = ReadNumber(value);
                    }

                    // Positions are 1-based in the text and 0-based here, so position 1 lands in
                    // slot 0; a repeated position keeps its last value.
                    positions[positionNum - 1] = new Position1D<string>(value);

                    // Check end
                    if (!linesEnumerator.MoveNext())
                    {
                        hasMoreLines = false;
                        break;
                    }
                }

                // For racks the width is the larger of the running width and the highest slot + 1,
                // e.g. slot 99 gives at least 100.
                rackWidth = isRack ? Math.Max(rackWidth, positions.Keys.Any() ? positions.Keys.Max() + 1 : 0) : positionsCount;

                // Setup matrix content
                var data = new List<Position1D<string>>();
                // Slots with no parsed line are filled with empty endpoints so every matrix is
                // dense.
                for (var y = 0; y < rackWidth; y++)
                {
                    // getting existing value if parsed matrix contains it
                    data.Add(positions.TryGetValue(y, out Position1D<string> v) ? v : Position1D<string>.EmptyEndpoint);
                }

                matrices.Add(new Matrix1D<string>(data));

                // Continue while lines remain and the next container has not started
                readMatrices = hasMoreLines && !string.IsNullOrEmpty(linesEnumerator.Current) && !rawDataParser.DetectContainerKeyword(linesEnumerator.Current);

                // More data follows although all expected matrices have been read
                if (readMatrices && measurements != null)
                {
                    // Data after the last expected matrix means the input does not fit the layout.
                    if (matrices.Count == measurements.FieldMatrices.Length)
                    {
                        ThrowIncompatibleDataEx(measurements);
                    }
                }
            }

            if (measurements != null && matrices.Count != measurements.FieldMatrices.Length)
            {
                ThrowIncompatibleDataEx(measurements);
            }

            // Earlier rack matrices may be narrower than the final width, so all are padded to it.
            EnsureMatrices(matrices, rackWidth);
            return matrices;
        }

        /// <summary>
        /// Ensures the matrices.
        /// </summary>
        /// <param name="matrices">The matrices.</param>
        /// <param name="width">The width.</param>
        private static void EnsureMatrices(List<Matrix1D<string>> matrices, int width)
        {
            foreach (var matrix in matrices)
            {
                EnsureMatrix(matrix, width);
            }
        }

        /// <summary>
        /// Ensures the matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <param name="width">The width.</param>
        private static void EnsureMatrix(Matrix1D<string> matrix, int width)
        {
            while (matrix.Count < width)
            {
                matrix.Add(Position1D<string>.EmptyEndpoint);
            }
        }

        /// <summary>
        /// Throws the incompatible data exception.
        /// </summary>
        /// <param name="measurements">The measurements.</param>
        private static void ThrowIncompatibleDataEx(SupportedMeasurements measurements)
        {
            throw new PmcParserException(
                "Field data is not compatible with supported measurements."
                        + " Expected Field matrix types: "
                        + string.Join(", ", measurements.FieldMatrices.Select(x => x.FieldType))
                        + ". "
                        + $"IsRack: {measurements.IsRack}. "
                        + $"UsePlexContainers: {measurements.UsePlexContainers}");
        }

        /// <summary>
        /// Gets the matrix with.
        /// </summary>
        /// <param name="width">The evl container width.</param>
        /// <returns>Matrix1D&lt;System.String&gt;.</returns>
        private static Matrix1D<string> GetMatrixWith(int width)
        {
            // The repeated value is ignored; only the count of width empty endpoints matters.
            return new Matrix1D<string>(Enumerable.Repeat(1, width).Select(x => Position1D<string>.EmptyEndpoint));
        }

        /// <summary>
        /// Reads the number.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The numeric value as invariant text.</returns>
        private static string ReadNumber(string value)
        {
            // Invariant text is accepted as is; otherwise only the first comma becomes a point, so
            // "1,5" reads as "1.5".
            if (IsDouble(value))
            {
                return value;
            }
            else
            {
                value = new Regex(",").Replace(value, ".", 1);

                if (IsDouble(value))
                {
                    return value;
                }
            }

            throw new PmcParserException(
                "Data is not compatible with supported measurements."
                        + " Matrix should contain only numeric data.");
        }

        private static bool IsDouble(string input)
        {
            return double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out var k);
        }
    }
}
