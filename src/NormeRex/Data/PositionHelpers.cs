using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;

namespace NormeRex.Data
{
    /// <summary>
    /// Contains static methods and properties for translating referencing positions within a plate.
    /// </summary>
    public static class PositionHelpers
    {
        #region Constants

        //EDDY-3125 - Replaced regex '(?<![\p{L}\d_\.-])([a-hA-H]\d+)(?![\p{L}\d_-])' with '^([a-zA-Z]+)(\d+$)' to be able
        //to handle positions like A01, b120, AA1, qwe23, AsDcSe23, etc

        /// <summary>
        /// Regex group identifier for rows.
        /// </summary>
        private const string groupRow = "Row";

        /// <summary>
        /// Regex group identifier for columns.
        /// </summary>
        private const string groupCol = "Column";

        /// <summary>
        /// Regex group identifier for position.
        /// </summary>
        /// <remarks>
        /// Do not use this constant in the code of the component as this will break Motif run scope.
        /// This constant is kept for backward compatibility and might be removed in the near future.
        /// </remarks>
        public const string RegExGroup_Position = "Position";

        #endregion

        #region Record Selection Helpers

        /// <summary>
        /// A group counts as flagged only when no position is measured and unflagged and at least
        /// one position has data; an empty group gives true, since All on no items holds.
        /// </summary>
        public static bool IsGroupFlagged(IEnumerable<IPosition> groupPositions)
        {
            var states = groupPositions.Select(pos => pos.GetPositionDataState()).ToArray();

            // using LINQ
            if (states.Any(x => x == PositionDataState.NotFlagged) ||
                states.All(x => x == PositionDataState.NotMeasured))
                return false;

            return true;
        }

        /// <summary>
        /// Gets the column position data state.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public static PositionDataState GetPositionDataState(this IPosition position)
        {
            if (!position.HasPoints)
                return PositionDataState.NotMeasured;

            if (position.IsFlagged)
                return PositionDataState.Flagged;

            // Points with neither a value nor a flag are ignored, so a position whose points are
            // all empty reads as not measured.
            var cell = position.AsEnumerable().Where(x => x.HasValue || x.IsFlagged).ToArray();

            if (!cell.Any())
                return PositionDataState.NotMeasured;

            // A single unflagged point with a value makes the whole position not flagged.
            if (!cell.All(x => x.IsFlagged))
                return PositionDataState.NotFlagged;

            return PositionDataState.Flagged;
        }

        #endregion

        #region Position Id/Num Translation Helpers

        public static int ToPositionNumRack(string posId, int layoutWidth)
        {
            int row;
            int column;

            ToRowCol(posId, out row, out column);

            // Only the column is checked against the width; any row is accepted. "C5" with width
            // 12 gives 2*12 + 5 = 29, 1-based.
            if (column > layoutWidth)
                throw new ArgumentException($"Position ID: {posId} is not valid with a layout of width: {layoutWidth}");

            // the position number is calculated by ((row - 1) * layoutwidth) + column
            return (row - 1) * layoutWidth + column;
        }

        /// <summary>
        /// Returns position ID based on row and column index
        /// </summary>
        /// <param name="zPos">Zero based position index</param>
        /// <param name="width">Row length</param>
        /// <returns>Position ID</returns>
        public static string GetPositionId(int zPos, int width)
        {
            var col = GetColFromPos(zPos, width);
            var row = GetRowStringRepresentation(GetRowFromPos(zPos, width));
            return $"{row}{col}";
        }

        public static string GetRowStringRepresentation(int uRow)
        {
            string rc = "";
            int n = uRow;
            while (n > 0)
            {
                // Bijective base-26 with no zero digit: 27 gives rem 1, n 1, then rem 1, so "AA";
                // 26 gives "Z". Zero or negative input returns an empty string.
                int rem = (n - 1) % 26 + 1;
                n = (n - 1) / 26;
                // Adding 64 maps 1..26 onto the uppercase letters A..Z.
                rc = rc.Insert(0, Char.ConvertFromUtf32(rem + 64));
            }
            return rc;
        }

        public static int GetColFromPos(int zPos, int width)
        {
            // Zero-based index 13 on width 12 gives column 2 and row 2, so "B2".
            return 1 + zPos % width;
        }

        public static int GetRowFromPos(int zPos, int width)
        {
            return 1 + zPos / width;
        }

        /// <summary>
        /// Parses a position ID such as "A1" into an int tuple of (uRowNum, uColNum).
        /// </summary>
        /// <param name="posId">Position ID to parse</param>
        /// <param name="uRowNum">1-based Row Number</param>
        /// <param name="uColNum">1-based Column Number</param>
        public static void ToRowCol(string posId, out int uRowNum, out int uColNum)
        {
            // Parses the position id into row and column numbers
            Regex posRegex = new Regex($@"(?<{groupRow}>^[a-zA-Z]+)(?<{groupCol}>\d+$)", RegexOptions.IgnoreCase);
            Match match = posRegex.Match(posId);

            if (!match.Success)
                throw new ArgumentException($"{posId} is not a valid position ID - row or column identifier not found.");

            Group rows = match.Groups[groupRow];
            Group columns = match.Groups[groupCol];

            uRowNum = ParseIndexFromLetters(rows.Value);
            // This has no overflow issue as only digits are allowed.
            uColNum = int.Parse(columns.Value);
        }

        public static int ParseIndexFromLetters(string letters)
        {
            int res;
            if (TryParseIndexFromLetters(letters, out res))
                return res;

            throw new ArgumentException($"{letters} is not a valid index value.");
        }

        public static bool TryParseIndexFromLetters(string letters, out int index)
        {
            // Anchored on both ends so any non-letter, including an empty string, fails and yields
            // -1.
            Regex regex = new Regex(@"^[a-zA-Z]+$");

            if (!regex.IsMatch(letters))
            {
                index = -1;
                return false;
            }

            // Reversed so the last letter weighs 26^0: "AB" gives 2*1 + 1*26 = 28, matching
            // GetRowStringRepresentation. Long letter runs overflow int without an error.
            index = letters.ToLower()
                .Reverse()
                .Select((ch, i) => ((ch - 'a') + 1) * (int)Math.Pow(26, i))
                .Sum();
            return true;
        }

        /// <summary>
        /// Translates a position ID such as "A1" in upper 1-base indexing.
        /// </summary>
        /// <param name="posId">Position ID to translate</param>
        /// <param name="layoutWidth">The width of the layout</param>
        /// <param name="layoutHeight">The height of the layout</param>
        /// <returns></returns>
        public static int ToPositionNum(string posId, int layoutWidth, int layoutHeight)
        {
            int row;
            int column;

            ToRowCol(posId, out row, out column);

            // Width and height are both checked, unlike ToPositionNumRack.
            if (column > layoutWidth)
                throw new ArgumentException($"Position ID: {posId} is not valid with a layout of width: {layoutWidth}");

            if (row > layoutHeight)
                throw new ArgumentException($"Position ID: {posId} is not valid with a layout of height: {layoutHeight}");

            return CalculateUPositionIndex(row, column, layoutWidth);
        }

        /// <summary>
        /// Test extension method to see if the position will try parse from a position id.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="zPositionIndex"></param>
        /// <returns></returns>
        public static bool TryParsePositionId(string id, int width, int height, out int zPositionIndex)
        {
            zPositionIndex = -1;

            try
            {
                if (string.IsNullOrEmpty(id)) return false;
                // ToPositionNum is 1-based, so one is taken off for the zero-based out value; any
                // parse or range failure lands in the catch and returns false.
                zPositionIndex = ToPositionNum(id, width, height) - 1;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Calculates the position index in 1-base indexing.
        /// </summary>
        /// <param name="uRowNum">Upper 1-based row number</param>
        /// <param name="uColNum">Upper 1-based column number</param>
        /// <param name="layoutWidth">Upper width value</param>
        /// <returns>Upper 1-based position index (not zero-based)</returns>
        public static int CalculateUPositionIndex(int uRowNum, int uColNum, int layoutWidth)
        {
            return CalculateZPositionIndex(uRowNum - 1, uColNum - 1, layoutWidth) + 1;
        }

        /// <summary>
        /// Calculates the position index in zero-base indexing.
        /// </summary>
        /// <param name="zRowIndex">Zero-based row index</param>
        /// <param name="zColNum">Zero-based column index</param>
        /// <param name="layoutWidth">Upper width value</param>
        /// <returns>Zero-based position index</returns>
        public static int CalculateZPositionIndex(int zRowIndex, int zColNum, int layoutWidth)
        {
            return zRowIndex * layoutWidth + zColNum;
        }

        /// <summary>
        /// Builds a regular expression for Motif to capture positions.
        /// </summary>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <param name="modifier"></param>
        /// <remarks>
        /// Enclose modifier in parentheses if you want to capture additional information, e.g. (_d)
        /// </remarks>
        /// <returns>Position regex.</returns>
        public static string BuildPositionIdRegularExpression(int height, int width, string modifier = "")
        {
            // backwards compatibility with existing (common) plate formats (see EDDY-1216)
            if (width == 12 && height == 8)
                return @"(?<![\p{L}\d_\.])(?<Position>[a-hA-H]\d+)" + modifier + @"(?![\p{L}\d_])";

            int rowDigits;
            int wellDigits;
            DetermineUpperLimits(height, width, out rowDigits, out wellDigits);

            // Letter ranges stop at Z; taller layouts rely on the second, optional letter added in
            // the loop.
            var endLetterIndex = height - 1 < 26 ? height - 1 : 25;
            var lowerEndLetter = (char)('a' + endLetterIndex);
            var upperEndLetter = (char)('A' + endLetterIndex);
            var rowsPart = $"[a-{lowerEndLetter}A-{upperEndLetter}]";

            var regex = new StringBuilder();
            regex.Append(@"(?<![\p{L}\d_\.])");
            regex.Append(@"(?<Position>");
            for (int i = 0; i < rowDigits; i++)
            {
                regex.Append(rowsPart);
                // Letters after the first are optional, so "A5" and "AB5" both match when two row
                // letters are allowed.
                if (i > 0) regex.Append("?");
            }

            regex.Append(@"\d+");
            regex.Append(@")");
            regex.Append(modifier);
            regex.Append(@"(?![\p{L}\d_])");
            return regex.ToString();
        }

        private static void DetermineUpperLimits(int height, int width, out int rowDigits, out int wellDigits)
        {
            if (height <= 26)
                rowDigits = 1;
            else if (height <= 26 * 26)
                rowDigits = 2;
            else
                throw new NotImplementedException("Layouts with > 676 rows not supported");

            // wellDigits is computed but not used in the built pattern, which takes any number of
            // digits.
            wellDigits = width.ToString().Length;
        }

        /// <summary>
        /// Returns the number of rows based on a given layout size.
        /// </summary>
        /// <param name="posNum">The number of wells to include.</param>
        /// <param name="width">The length of the rows.</param>
        /// <returns></returns>
        public static uint GetHeightFromWidth(uint posNum, uint width)
        {
            // Rounded up so a partial last row counts: 100 wells at width 12 gives 9.
            return (uint)Math.Ceiling((double)posNum / width);
        }

        /// <summary>
        /// Create Data Point References
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="containers">The containers.</param>
        /// <returns>List of data point references</returns>
        public static List<DataPointReference> CreateDataPointReferences<T>(Containers<T> containers)
        {
            var ret = new List<DataPointReference>();

            for (int i = 0; i < containers.Count; i++)
            {
                for (int j = 0; j < containers[i].Count; j++)
                {
                    var points = containers[i][j].AsEnumerable().ToList();
                    for (int k = 0; k < points.Count; k++)
                    {
                        if (points[k].IsFlagged)
                        {
                            // The stored row is the index within the container and the column is
                            // the point index, not a plate row and column.
                            var rowNum = j;
                            var colNum = k;

                            ret.Add(
                                new DataPointReference(i, rowNum, colNum));
                        }
                    }
                }
            }

            return ret;
        }

        #endregion
    }
}
