/*
 * Reads a Tecan worksheet's plate layout and lists one matrix definition per data block, producing
 * the SupportedMeasurements for the plate. Plate width and height come from the plate name in
 * column 4 of the row whose column 0 is exactly "Plate". An explicit WxH in brackets wins;
 * otherwise a well count is taken from the name and looked up in a fixed table. The IsDataStartRow
 * scan then finds each block. DetermineMatrix classifies it, numbers it Raw1, Raw2 and so on, and
 * names it from nearby label rows whose layout depends on whether the file is iControl or Spark.
 * Unrecognised dimensions throw NotSupportedException.
 */
using Aspose.Cells;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class MatrixDefinitionReader : MatrixEnumeratorBase
    {
        public MatrixDefinitionReader(Worksheet worksheet, TecanFileType tecanFileType) : base(worksheet, tecanFileType)
        {
        }

        public SupportedMeasurements GetMeasurements()
        {
            var plateDimensions = DetermineDimensions();
            // ToArray runs the lazy scan exactly once here, so the shared counter numbers the
            // definitions Raw1, Raw2 and onward without a second pass continuing the count.
            return new SupportedMeasurements(EnumerateMatrices(plateDimensions).ToArray(), plateDimensions.Width, plateDimensions.Height, false, false);
        }

        private PlateDimensions DetermineDimensions()
        {
            // Only an exact, trimmed match in column 0 counts; a sheet without such a row cannot
            // be sized and is rejected.
            int index = FindRowExact("Plate");
            if (index < 0)
                throw GetUnrecognizedDimensionsError();

            string plateName = GetStringValue(index, 4);
            // Example: "Plate [12x8]" gives 12 by 8 directly. "Plate [96]" or "Tecan 96" fails the
            // first pattern, yields 96 wells, and maps to 12 by 8 through the table.
            return ResolvePlateDimensionsFromPlateName(plateName) ?? DetermineDimensions(ResolveNumWellsFromPlateName(plateName));
        }

        private PlateDimensions ResolvePlateDimensionsFromPlateName(string plateName)
        {
            // Matches digits, a lowercase x and more digits inside square brackets, with any
            // non-digit text beside them inside the brackets; "[ 24x16 ]" gives width 24 and
            // height 16. No match returns null, so the caller falls back to the well count.
            var match = Regex.Match(plateName, @"\[[^\d]*(?<Width>\d+)x(?<Height>\d+)[^\d]*\]");
            if (!match.Success)
                return null;

            return new PlateDimensions(ParseInt(match.Groups["Width"].Value), ParseInt(match.Groups["Height"].Value));
        }

        private int ResolveNumWellsFromPlateName(string plateName)
        {
            // Tries a single number in brackets first, then the digits after "Tecan ". Returns -1
            // when neither matches, which the well-count table rejects.
            var match = Regex.Match(plateName, @"\[[^\d]*(?<NumWells>\d+)[^\d]*\]");
            if (match.Success)
                return ParseInt(match.Groups["NumWells"].Value);

            match = Regex.Match(plateName, @"Tecan (?<Tecan>\d+)");
            if (match.Success)
                return ParseInt(match.Groups["Tecan"].Value);

            return -1;
        }

        private int ParseInt(string value)
        {
            // The patterns pass only digit runs here; a run too long for int makes int.Parse throw
            // OverflowException.
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Maps a well count to width by height, for example 384 to 24 by 16. Any count not listed,
        /// including -1, throws the dimensions error.
        /// </summary>
        private PlateDimensions DetermineDimensions(int numWells)
        {
            switch (numWells)
            {
                case 6:
                    return new PlateDimensions(3, 2);
                case 12:
                    return new PlateDimensions(4, 3);
                case 16:
                    return new PlateDimensions(2, 8);
                case 24:
                    return new PlateDimensions(6, 4);
                case 48:
                    return new PlateDimensions(8, 6);
                case 96:
                    return new PlateDimensions(12, 8);
                case 384:
                    return new PlateDimensions(24, 16);
                default:
                    throw GetUnrecognizedDimensionsError();
            }
        }

        /// <summary>
        /// The counter lives in this closure and rises once per converted block, so ids start at
        /// Raw1; enumerating the result again would keep counting from where it stopped.
        /// </summary>
        private IEnumerable<Matrix> EnumerateMatrices(PlateDimensions plateDimensions)
        {
            int index = 0;
            return FindAll(i => IsDataStartRow(i, plateDimensions.Width, plateDimensions.Height), (ref int i) => DetermineMatrix(plateDimensions, ++index, ref i));
        }

        private Matrix DetermineMatrix(PlateDimensions plateDimensions, int index, ref int row)
        {
            if (row < 0)
                return null;

            var matrixType = DetermineMatrixType(GetStringValue(row, 0), plateDimensions.Width, plateDimensions.Height);
            if (matrixType == TecanMatrixType.ScanArea)
            {
                // For a scan area, row moves to the end of the whole area. Because row is passed
                // by reference, the outer scan skips the area's sub-blocks, and the name search
                // below starts from that end row.
                row = DetermineScanAreaEndRow(plateDimensions, row);
            }

            // Whitespace-only names are stored as null.
            var matrixName= DetermineMatrixName(row, matrixType);
            return new Matrix
            {
                Id = $"Raw{index}",
                Name = string.IsNullOrWhiteSpace(matrixName) ? null : matrixName,
                Type = ConvertMatrixType(matrixType)
            };
        }

        /// <summary>
        /// Reads the area size from the nearest "Area Scan" row at or above row. It then jumps
        /// height + 1 rows at a time, at least once, while the landing row's column 0 parses as a
        /// well position. Example: starting at row 50 with a 3x3 area, it lands on 54; if that row
        /// holds a position id, it moves on to 58. The first non-position row is returned.
        /// </summary>
        private int DetermineScanAreaEndRow(PlateDimensions plateDimensions, int row)
        {
            var plateDims = ParseScanArea(row);
            do
            {
                row += plateDims.Height + 1;
            } while (PositionHelpers.TryParsePositionId(GetStringValue(row, 0), plateDimensions.Width, plateDimensions.Height, out _));

            return row;
        }

        /// <summary>
        /// Endpoint, Kinetics, Spectral, Field and ZFocusScan first take the label directly above
        /// the block and search only if that label is empty. Scan and ScanArea always search, and
        /// any other type gets no name.
        /// </summary>
        private string DetermineMatrixName(int row, TecanMatrixType matrixType)
        {
            switch (matrixType)
            {
                case TecanMatrixType.Endpoint:
                case TecanMatrixType.Kinetics:
                case TecanMatrixType.Spectral:
                case TecanMatrixType.Field:
                case TecanMatrixType.ZFocusScan:
                {
                    string matrixName = GetMatrixName(row);
                    return !string.IsNullOrEmpty(matrixName)
                        ? matrixName
                        : FindMatrixName(row);
                }
                case TecanMatrixType.Scan:
                case TecanMatrixType.ScanArea:

                    return FindMatrixName(row);
                default:
                    return null;
            }
        }

        private string GetMatrixName(int row)
        {
            return GetStringValue(row - 1, 0);
        }

        private string FindMatrixName(int row)
        {
            switch (TecanFileType)
            {
                case TecanFileType.IControl:
                    return FindMatrixNameIControl(row);
                case TecanFileType.Spark:
                    return FindMatrixNameSpark(row);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Searches upward from the block row itself for a column-0 value starting with "Label:"
        /// and returns the rest trimmed, so "Label: Abs" gives "Abs". Returns null if none is
        /// found.
        /// </summary>
        private string FindMatrixNameIControl(int row)
        {
            row = FindRowBackwards(s => s.StartsWith("Label:"), row);
            if (row < 0)
                return null;

            return GetStringValue(row, 0).Substring("Label:".Length).Trim();
        }

        /// <summary>
        /// Searches upward for a column-0 cell equal to "Name" and takes the trimmed value beside
        /// it in column 1.
        /// </summary>
        private string FindMatrixNameSpark(int row)
        {
            row = FindRowBackwards(s => s.Equals("Name"), row);
            if (row < 0)
                return null;

            return GetStringValue(row, 1).Trim();
        }
    }
}
