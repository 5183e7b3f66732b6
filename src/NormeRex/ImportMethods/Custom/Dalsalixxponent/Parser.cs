/*
 * Reads the CSV export line by line. It requires quoted Program, Build and Date headers on the
 * first three lines, a protocol line naming a 96- or 384-well plate, and a median marker line
 * followed by a header row of Location, Sample, analyte names and Total Events. Data rows are then
 * read until the first empty line and keyed by zero-based well position, and an optional CRC32
 * line is kept as text. TryParse stores its culture in CustomCulture for that call's value
 * conversions, so each call overwrites it.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    internal class Parser
    {
        /// <summary>
        /// Data rows carry one more leading cell than the header row: analyte names start at header
        /// cell 2, but analyte values start at row cell 3.
        /// </summary>
        private const int DataColumnStartZIndex = 3;

        /// <summary>
        /// Keys keep their double quotes, so only a quoted cell such as "96" matches, not some
        /// other text that merely contains those digits.
        /// </summary>
        private readonly Dictionary<string, PlateDimensions> SupportedPlateDimensions = new Dictionary<string, PlateDimensions>
        {
            { "\"96\"", SupportedPlate96WellGeometry },
            { "\"384\"", SupportedPlate384WellGeometry }
        };

        private static readonly PlateDimensions SupportedPlate384WellGeometry = new PlateDimensions(24, 16);
        private static readonly PlateDimensions SupportedPlate96WellGeometry = new PlateDimensions(12, 8);

        private CultureInfo CustomCulture { get; set; }

        public ContentValidationResult TryParse(IImportFile file, CultureInfo culture, out ParseResult parseResult)
        {
            CustomCulture = culture;
            parseResult = null;

            string[] lines = file.ReadLines().ToArray();

            // The checks short-circuit in order, and the header check needs the index found by the
            // one before it; any failure leaves parseResult null.
            if (!IsInfoHeadersExists(lines) || 
                !TryGetSupportedPlateDimension(lines, out PlateDimensions supportedPlateDimensions) ||
                !TryGetMedianMatrixStartIndex(lines, out int medianMatrixDataStartIndex) || 
                !TryGetMatrixHeaders(lines, medianMatrixDataStartIndex, out string[] matrixHeaders))
            { return ContentValidationResult.Failed(); }

            string[] analyteNames = GetAnalyteNames(matrixHeaders);
            SupportedMeasurements supportedMeasurements = GetSupportedMeasurements(supportedPlateDimensions);
            string crc = GetCRC(lines);
            RawMatrix medianMatrix = ParseMedianMatrix(lines, medianMatrixDataStartIndex, supportedPlateDimensions, analyteNames);

            parseResult = new ParseResult(lines, supportedMeasurements, supportedPlateDimensions, analyteNames, medianMatrix, crc);

            return ContentValidationResult.Success(supportedMeasurements);
        }

        private bool IsInfoHeadersExists(string[] lines)
        {
            // A file with fewer than three lines throws IndexOutOfRangeException here instead of
            // returning false.
            return IsProgramLineExist(lines[0]) && IsBuildLineExist(lines[1]) && IsDateLineExist(lines[2]);
        }

        private bool TryGetSupportedPlateDimension(string[] lines, out PlateDimensions plateDimensions)
        {
            plateDimensions = null;

            string protocolLine = lines.FirstOrDefault(x => x.StartsWith(Constants.ProtocolLineHeader));
            if (protocolLine == null) { return false; }

            plateDimensions = GetSupporterPlateDimensions(protocolLine);
            if (plateDimensions == null) { return false; }

            return true;
        }

        private bool TryGetMedianMatrixStartIndex(string[] lines, out int index)
        {
            // The whole line must equal the marker exactly, so extra cells or spaces make the file
            // fail.
            index = lines.IndexWhere(x => x == Constants.DataTypeMedianLineHeader);
            return index != -1;
        }

        private bool TryGetMatrixHeaders(string[] lines, int medianMatrixStartIndex, out string[] matrixHeaders)
        {
            // The header row is the line right after the marker; if the marker is the last line,
            // this index is out of range and throws.
            string medianMatrixHeaderLine = lines[medianMatrixStartIndex + 1];
            matrixHeaders = SplitLine(medianMatrixHeaderLine);

            // IsMatrixCompatible returns true on a mismatch, so the negation succeeds only for a
            // header row of the expected shape.
            return !IsMatrixCompatible(matrixHeaders);
        }

        private bool IsProgramLineExist(string line)
        {
            return line.StartsWith(Constants.ProgramLineHeader);
        }

        private bool IsBuildLineExist(string line)
        {
            return line.StartsWith(Constants.BuildLineHeader);
        }

        private bool IsDateLineExist(string line)
        {
            return line.StartsWith(Constants.DateLineHeader);
        }

        private bool IsMatrixCompatible(string[] matrixHeaders)
        {
            // True when any check fails: the first cell is not Location, the second is not Sample,
            // or the last is not Total Events.
            return matrixHeaders[0] != Constants.LocationMatrixHeader ||
                matrixHeaders[1] != Constants.SampleMatrixHeader ||
                matrixHeaders[matrixHeaders.Length - 1] != Constants.TotalEventsMatrixHeader;
        }

        private string[] GetAnalyteNames(string[] matrixHeaders)
        {
            List<string> result = new List<string>();
            // Analyte names are the cells between Sample and Total Events: Location, Sample, A, B,
            // Total Events gives A and B, and a header with only the three fixed cells gives none.
            for (int i = 2; i < matrixHeaders.Length - 1; i++) { result.Add(matrixHeaders[i]); }
            return result.ToArray();
        }

        private PlateDimensions GetSupporterPlateDimensions(string filePlateLine)
        {
            // With no match, FirstOrDefault yields a default pair whose Value is null, which the
            // caller treats as unsupported.
            return SupportedPlateDimensions.FirstOrDefault(x => filePlateLine.Contains(x.Key)).Value;
        }

        private string GetCRC(string[] lines)
        {
            string crcLine = lines.FirstOrDefault(x => x.StartsWith(Constants.CRCHeader));
            // Only the first line with the prefix is used, and Replace removes every occurrence of
            // the prefix from it; when no such line exists, the result is null.
            return !string.IsNullOrEmpty(crcLine) ? crcLine.Replace(Constants.CRCHeader,"") : null;
        }

        private RawMatrix ParseMedianMatrix(string[] lines, int medianMatrixStartIndex, PlateDimensions plateDimensions, string[] analyteNames)
        {
            // The matrix name is the second cell of the marker line: "DataType:","Median" splits
            // to DataType: and Median, giving Median.
            string name = SplitLine(lines[medianMatrixStartIndex])[1];

            // Rows start two lines after the marker, past the header row; ToDictionary throws
            // ArgumentException if two rows map to the same well position.
            Dictionary<int, List<double>> data = EnumerateMedianMatrixLines(lines, medianMatrixStartIndex + 2)
                 .Select(x => GetPositionValues(x, plateDimensions, analyteNames))
                .ToDictionary(x => x.Key, x => x.Value);

            return new RawMatrix(name, data);
        }

        private IEnumerable<string> EnumerateMedianMatrixLines(string[] lines, int medianMatrixDataStartIndex)
        {
            foreach (string line in lines.Skip(medianMatrixDataStartIndex))
            {
                // Trailing NUL characters are stripped first, so a line of only NULs also ends the
                // matrix; whitespace-only lines do not.
                string matrixLine = line.TrimEnd('\0');
                if (matrixLine == string.Empty) { break; }
                yield return matrixLine;
            }
        }

        private KeyValuePair<int, List<double>> GetPositionValues(string line, PlateDimensions plateDimension, string[] analyteNames)
        {
            string[] row = SplitLine(line);

            // Cell 1 with its closing parenthesis removed is the well ID; the helper's result is
            // lowered by one to give the zero-based key that ContainersBuilder looks up.
            int positionIndex = WellIdHelpers.ConvertWellIdToPos(row[1].TrimEnd(')'), plateDimension.Width, plateDimension.Height) - 1;

            KeyValuePair<int, List<double>> positionValues = new KeyValuePair<int, List<double>>(positionIndex, new List<double>());

            for (int analyteZIndex = 0; analyteZIndex < analyteNames.Length; analyteZIndex++)
            {
                // Missing cells give null, which converts to NaN, so every list has exactly one
                // entry per analyte.
                string value = row.ElementAtOrDefault(analyteZIndex + DataColumnStartZIndex);
                positionValues.Value.Add(ConvertToDouble(value));
            }

            return positionValues;
        }

        private double ConvertToDouble(string value)
        {
            // Without a configured culture, values parse with the current culture and default
            // styles; otherwise NumberStyles.Float applies, so with separator "," the text 2,5
            // gives 2.5.
            return CustomCulture != null ? WithCustomCulture(value) : ParseLegacy(value);
        }

        private double WithCustomCulture(string value)
        {
            return double.TryParse(value, NumberStyles.Float, CustomCulture, out double result) ? result : double.NaN;
        }

        private static double ParseLegacy(string value)
        {
            return double.TryParse(value, out double result) ? result : double.NaN;
        }

        private string[] SplitLine(string line)
        {
            return CsvFormatter.ReadCsvToStrings(line).Select(RemoveQuotes).ToArray();
        }

        private string RemoveQuotes(string @string)
        {
            return @string.Replace("\"", string.Empty);
        }

        private SupportedMeasurements GetSupportedMeasurements (PlateDimensions supportedPlateDimension)
        {
            Matrix[] matrices = new[] { new Matrix { Id = "Raw1", Type = MatrixType.Endpoint } };
            return new SupportedMeasurements(matrices, supportedPlateDimension.Width, supportedPlateDimension.Height, true, false);
        }
    }
}
