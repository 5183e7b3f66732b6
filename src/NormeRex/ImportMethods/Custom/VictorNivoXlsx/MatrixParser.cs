/*
 * Turns worksheet regions into IMatrix<double> results for endpoint, kinetic, spectrum and scan
 * data, using the plate Width and Height from Dimensions. Most parsers walk rows from
 * operation.Start.PlateRow until column 0 is empty. They write one text line per well, such as "A1
 * t1;v1 t2;v2", and pass that text to PmcExtensions.Parse through BuildMatrix, with a
 * SupportedMeasurements of the matching MatrixType. Endpoint data skips the text step and builds a
 * Matrix1D directly. Every public parser takes (Worksheet, ImportOperation), which lets
 * OperationParser3119 return them as a MatrixParserMethod.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Cells;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal class MatrixParser
    {
        private Dimensions Dimensions { get; }

        private int Width => Dimensions.Width;

        private int Height => Dimensions.Height;

        /// <summary>
        /// In plate-layout kinetic data, column 3 of the row returned by
        /// SkipHeaderRows(repeat.NameRow) holds that repeat's timepoint.
        /// </summary>
        private const int TimesColumn = 3;
        /// <summary>
        /// First data column; column 0 holds position or row labels.
        /// </summary>
        private const int ColumnStart = 1;

        public MatrixParser(Dimensions dimensions)
        {
            Dimensions = dimensions ?? throw new ArgumentNullException(nameof(dimensions));
        }

        /// <summary>
        /// Well-sheet data is read as a shifted spectrum. Plate-sheet data holds one grid per
        /// iteration. Each grid cell is gathered under its position key, row label plus column
        /// header (for example "A" + "1" = "A1"), as a "time;value" string, and the result goes
        /// through BuildSpectralMatrix. Returns null if any iteration's timepoint cell is not
        /// numeric.
        /// </summary>
        public IMatrix<double> ParseKineticCanBeOnPlate(Worksheet wellWorksheet, ImportOperation operation)
        {
            if (!operation.IsPlateData)
            {
                return ParseSpectrumMatrixWithShift(wellWorksheet, operation);
            }

            var dictionary = new Dictionary<string, List<string>>();
            foreach (var repeat in operation.Iterations)
            {
                var valueOnTimepoint = wellWorksheet.GetCellValue(wellWorksheet.SkipHeaderRows(repeat.NameRow), TimesColumn);

                // The parsed number is discarded and the original text is kept, so the timepoint
                // enters the matrix text exactly as written in the cell.
                if (!double.TryParse(valueOnTimepoint, NumberStyles.Any, CultureInfo.InvariantCulture, out _))
                {
                    return null;
                }

                int i;
                // Rows run until column 0 is empty, and columns run until the header row above the
                // grid (PlateRow - 1) is empty. Empty data cells are skipped, so those positions
                // receive fewer points.
                for (i = repeat.PlateRow; !string.IsNullOrEmpty(wellWorksheet.Cells[i, 0].StringValue); i++)
                {
                    for (int j = ColumnStart; !string.IsNullOrEmpty(wellWorksheet.Cells[repeat.PlateRow-1, j].StringValue); j++)
                    {
                        if (string.IsNullOrEmpty(wellWorksheet.Cells[i, j].StringValue))
                        {
                            continue;
                        }

                        var pos = wellWorksheet.GetCellValue(i, 0) + wellWorksheet.GetCellValue(repeat.PlateRow - 1, j);
                        // A position seen in an earlier iteration keeps its list, so each list
                        // gathers one entry per iteration in which its cell was filled, in
                        // iteration order.
                        if (!dictionary.ContainsKey(pos))
                        {
                            dictionary.Add(pos, new List<string>());
                        }

                        dictionary[pos].Add($"{valueOnTimepoint};{wellWorksheet.GetCellValue(i, j)}");
                    }
                }
            }

            return BuildSpectralMatrix(dictionary);
        }

        /// <summary>
        /// Writes one line per position, such as "A1 0;1.5 30;1.7", joining the key and its pairs
        /// with spaces, and parses the text as a spectral matrix. Lines follow the dictionary's
        /// enumeration order.
        /// </summary>
        private IMatrix<double> BuildSpectralMatrix(IReadOnlyDictionary<string, List<string>> positions)
        {
            var data = string.Join(Environment.NewLine, positions.Select(pair => pair.Key + " " +
                                     string.Join(" ", (pair.Value))));
            var measurements = CreateMeasurements(MatrixType.Spectral);

            return BuildMatrix(data, measurements);
        }

        /// <summary>
        /// Only element [0][0] of what PmcExtensions.Parse returns is used; every caller in this
        /// class passes text that describes a single matrix.
        /// </summary>
        private IMatrix<double> BuildMatrix(string data, SupportedMeasurements measurements)
        {
            return PmcExtensions.Parse(data, measurements, null, null, false, true)[0][0];
        }

        /// <summary>
        /// FI kinetics use the vertical layout: one row per timepoint, with the measured column
        /// picked by ColumnIndex. Every other technology uses the horizontal two-row layout.
        /// </summary>
        public IMatrix<double> ParseKineticWithHorizontalOrVerticalOrientation(Worksheet worksheet, ImportOperation importOperation)
        {
            if (importOperation.Details.Technology != DetectionTechnology.FI)
            {
                return ParseKineticWithHorizontalOrientation(worksheet, importOperation);
            }

            return ParseKineticWithVerticalOrientation(worksheet, importOperation);
        }

        /// <summary>
        /// Each well takes two rows. From column 2, the upper row holds timepoints and the row
        /// beneath holds the matching values, so a well becomes "id t1;v1 t2;v2 ". Column 0 is only
        /// checked for being non-empty; the id comes from GetPositionId with a running counter, so
        /// the n-th block is given the n-th position.
        /// </summary>
        private IMatrix<double> ParseKineticWithHorizontalOrientation(Worksheet wellWorksheet, ImportOperation operation)
        {
            var builder = new StringBuilder();

            int row = operation.Start.PlateRow;

            int i = 0;
            while (!string.IsNullOrEmpty(wellWorksheet.Cells[row, 0].StringValue))
            {
                if (row != operation.Start.PlateRow)
                {
                    builder.AppendLine();
                }

                builder.Append(PositionHelpers.GetPositionId(i++, Width));
                builder.Append(" ");

                // Column 1 is skipped; readings start at column 2.
                int j = ColumnStart + 1;
                while (!string.IsNullOrEmpty(wellWorksheet.Cells[row, j].StringValue))
                {
                    builder.Append(wellWorksheet.Cells[row, j].StringValue + ";" + wellWorksheet.Cells[row + 1, j++].StringValue);
                    builder.Append(" ");
                }

                // Moves past both rows of the current well block.
                row += 2;
            }

            return BuildMatrix(builder.ToString(), CreateMeasurements(MatrixType.Kinetics));
        }

        /// <summary>
        /// Consecutive rows with the same column-0 label form one well. Column 2 gives the time and
        /// operation.ColumnIndex gives the value, so three rows labelled A1 become "id t1;v1 t2;v2
        /// t3;v3 ". As in the horizontal layout, the id comes from the block's ordinal i, not from
        /// the label.
        /// </summary>
        private IMatrix<double> ParseKineticWithVerticalOrientation(Worksheet wellWorksheet, ImportOperation operation)
        {
            var builder = new StringBuilder();

            int row = operation.Start.PlateRow;

            int i = 0;
            while (!string.IsNullOrEmpty(wellWorksheet.Cells[row, 0].StringValue))
            {
                if (row != operation.Start.PlateRow)
                {
                    builder.AppendLine();
                }

                string pos = wellWorksheet.GetCellValue(row, 0);
                builder.Append(PositionHelpers.GetPositionId(i, Width));
                builder.Append(" ");
                i++;

                // Stops when the label changes. An empty label then also ends the outer loop at
                // its next check.
                for (; wellWorksheet.Cells[row, 0].StringValue == pos; row++)
                {
                    builder.Append(wellWorksheet.Cells[row, 2].StringValue + ";" + wellWorksheet.Cells[row, operation.ColumnIndex].StringValue);
                    builder.Append(" ");
                }
            }

            return BuildMatrix(builder.ToString(), CreateMeasurements(MatrixType.Kinetics));
        }

        /// <summary>
        /// Plate-sheet data is a grid handled by ParseEndpointMatrix. Well-sheet data is a list
        /// with a position label in column 0 and a value in column 1. Each label is mapped to its
        /// 1-based position number and stored at that index minus one, so unlisted wells stay NaN,
        /// row order does not matter, and a repeated label keeps its last value.
        /// </summary>
        public IMatrix<double> ParseEndpointMatrixList(Worksheet plateWorksheet, ImportOperation operation)
        {
            if (operation.IsPlateData)
            {
                return ParseEndpointMatrix(plateWorksheet, operation);
            }

            var values = Enumerable.Repeat(double.NaN, Width * Height).ToList();
            int row = operation.Start.PlateRow;
            while (true)
            {
                string positionLabel = plateWorksheet.Cells[row, 0].StringValue;
                if (string.IsNullOrEmpty(positionLabel))
                {
                    break;
                }

                int index = PositionHelpers.ToPositionNum(positionLabel, Width, Height) - 1;
                string text = plateWorksheet.Cells[row, 1].StringValue;
                // This TryParse uses the current culture. Text that cannot be parsed becomes NaN.
                values[index] = double.TryParse(text, out double temp) ? temp : double.NaN;
                row++;
            }

            return CreateEndpointMatrix(values);
        }

        /// <summary>
        /// Reads Height rows starting at PlateRow, and columns 1 through Width of each, row by row.
        /// An 8-row, 12-column plate therefore yields 96 values. Empty or non-numeric cells become
        /// NaN.
        /// </summary>
        public IMatrix<double> ParseEndpointMatrix(Worksheet plateWorksheet, ImportOperation operation)
        {
            var values = new List<double>();
            for (int i = operation.Start.PlateRow; i < operation.Start.PlateRow + Height; i++)
            {
                for (int j = 1; j <= Width; j++)
                {
                    double val = double.TryParse(plateWorksheet.Cells[i, j].StringValue, out double temp) ? temp : double.NaN;
                    values.Add(val);
                }
            }

            return CreateEndpointMatrix(values);
        }

        /// <summary>
        /// Wraps each value in a single-point Position1D, keeping list order. NaN becomes
        /// Point1D&lt;double&gt;.Empty instead of a point that holds NaN.
        /// </summary>
        private static IMatrix<double> CreateEndpointMatrix(List<double> values)
        {
            return new Matrix1D<double>(
                values.Select(x =>
                {
                    var position = new Position1D<double>(Enumerable.Empty<double>())
                    {
                        double.IsNaN(x) ? Point1D<double>.Empty : new Point1D<double>(x)
                    };
                    return position;
                }));
        }

        /// <summary>
        /// A shift of 1 leaves column 1 out, so x labels and values both start at column 2.
        /// </summary>
        public IMatrix<double> ParseSpectrumMatrixWithShift(Worksheet wellWorksheet, ImportOperation operation)
        {
            return ParseSpectrumMatrix(wellWorksheet, operation, 1);
        }

        public IMatrix<double> ParseSpectrumMatrixWithoutShift(Worksheet wellWorksheet, ImportOperation operation)
        {
            return ParseSpectrumMatrix(wellWorksheet, operation, 0);
        }

        /// <summary>
        /// The row above PlateRow supplies the x labels, read from the first data column until an
        /// empty cell. Each later row, until column 0 is empty, becomes "label x1;v1 x2;v2 ...",
        /// using the text in column 0 as the position. A value past the last label is written
        /// without an x prefix.
        /// </summary>
        private IMatrix<double> ParseSpectrumMatrix(Worksheet wellWorksheet, ImportOperation operation, int shiftColumn)
        {
            var builder = new StringBuilder();
            int row = operation.Start.PlateRow;

            var xLabels = new List<string>();
            int i = ColumnStart + shiftColumn;
            while (!string.IsNullOrEmpty(wellWorksheet.GetCellValue(row - 1, i)))
            {
                xLabels.Add(wellWorksheet.Cells[row - 1, i++].StringValue);
            }

            while (!string.IsNullOrEmpty(wellWorksheet.Cells[row, 0].StringValue))
            {
                if (row != operation.Start.PlateRow)
                {
                    builder.AppendLine();
                }
                builder.Append(wellWorksheet.Cells[row, 0].StringValue);
                builder.Append(" ");

                i = ColumnStart + shiftColumn;
                while (!string.IsNullOrEmpty(wellWorksheet.Cells[row, i].StringValue))
                {
                    // i - 1 - shiftColumn maps the cell column back to its xLabels index; with
                    // shift 1, column 2 gives index 0, and with shift 0, column 1 gives index 0.
                    var x = xLabels.ElementAtOrDefault(i - 1 - shiftColumn);
                    var val = wellWorksheet.Cells[row, i++].StringValue + " ";

                    builder.Append(x != null ? x + ";" + val : val);
                }

                row++;
            }

            return BuildMatrix(builder.ToString(), CreateMeasurements(MatrixType.Spectral));
        }

        /// <summary>
        /// Plate-sheet spectrum data is read as an endpoint grid; well-sheet data is read as an
        /// unshifted spectrum.
        /// </summary>
        public IMatrix<double> ParseSpectrumCanBeEndpointMatrix(Worksheet worksheet, ImportOperation importOperation)
        {
            if (!importOperation.IsPlateData)
                return ParseSpectrumMatrixWithoutShift(worksheet, importOperation);

            return ParseEndpointMatrix(worksheet, importOperation);
        }

        /// <summary>
        /// Reads X indices from the header row above PlateRow and Y indices from column 1, and
        /// takes the units from column 1 of that header row. It then gathers each position's cells
        /// and writes a header "Indices X:...;Y:...[;Units:...]" followed by one line per position,
        /// which is parsed as a Scan matrix.
        /// </summary>
        public IMatrix<double> ParseScanMatrix(Worksheet wellWorksheet, ImportOperation operation)
        {
            GetScanMatrixPositionIndices(wellWorksheet, operation.Start.PlateRow,
                out string[] matrixPositionXIndices,
                out string[] matrixPositionYIndices);

            string positionUnits = TrimScanUnits(wellWorksheet.GetCellValue(operation.Start.PlateRow - 1, 1));

            var positionsData = GetScanMatrixPositionsData(wellWorksheet, operation, matrixPositionXIndices.Length, matrixPositionYIndices.Length);

            var data = BuildStringScanMatrix(positionsData, matrixPositionXIndices,
                matrixPositionYIndices, positionUnits);

            return BuildMatrix(data, CreateMeasurements(MatrixType.Scan));
        }

        /// <summary>
        /// Returns the contents of the first parenthesised run of word characters, dots or
        /// whitespace, so "Position (mm)" gives "mm". Text without such parentheses is returned
        /// unchanged.
        /// </summary>
        private string TrimScanUnits(string units)
        {
            var match = Regex.Match(units, @"(?:\((?<units>[\w.\s]+)\))");
            if (!match.Success)
            {
                return units;
            }

            return match.Groups["units"].Value;
        }

        /// <summary>
        /// Declares one matrix of the given type over the plate's Width and Height.
        /// </summary>
        private SupportedMeasurements CreateMeasurements(MatrixType type) =>
            new SupportedMeasurements(
                new[] { new Matrix { Type = type } },
                Width, Height, false);

        /// <summary>
        /// Pre-fills keys 1 through Width*Height with empty lists, so every position is present. A
        /// non-empty column 0 starts a new position, and following rows with an empty column 0
        /// belong to it. Each row adds positionWidth cells starting at column 2, so a 3x3 scan
        /// gives each position 9 strings.
        /// </summary>
        private Dictionary<int, List<string>> GetScanMatrixPositionsData(Worksheet wellWorksheet, ImportOperation operation, int positionWidth, int positionHeight)
        {
            var dataOnPositionIndex = new Dictionary<int, List<string>>();
            dataOnPositionIndex.AddRange(Enumerable.Range(1, Width * Height)
                .Select(x => new KeyValuePair<int, List<string>>(x, new List<string>())));

            int row = operation.Start.PlateRow;
            int columnStart = ColumnStart + 1;
            int positionIndex = 0;
            int positionRow = 0;
            while (true)
            {
                string positionLabel = wellWorksheet.Cells[row, 0].StringValue;
                // A column-0 label that contains "operation" in any case ends the scan data.
                if (positionLabel.ToLower().Contains("operation"))
                {
                    break;
                }

                // After positionHeight rows of a position have been read, a further row with an
                // empty label ends the scan data instead of adding to that position.
                if (!string.IsNullOrEmpty(positionLabel))
                {
                    positionRow = 0;
                    positionIndex = PositionHelpers.ToPositionNum(positionLabel, Width, Height);
                }
                else if(positionRow == positionHeight)
                {
                    break;
                }

                // positionWidth is the number of X indices, so each row adds one cell per X index.
                for (int j = 0; j < positionWidth; j++)
                {
                    var data = wellWorksheet.Cells[row, columnStart + j].StringValue;
                    dataOnPositionIndex[positionIndex].Add(data);
                }

                positionRow++;
                row++;
            }

            return dataOnPositionIndex;
        }

        /// <summary>
        /// Writes the header line first, then one line per position that received data; positions
        /// with empty lists are left out. Keys are 1-based, hence GetPositionId(key - 1). Empty
        /// cells are written as "-" so that every cell keeps its place in the line.
        /// </summary>
        private string BuildStringScanMatrix(Dictionary<int, List<string>> positionsData,
            string[] xIndices, string[] yIndices, string positionUnits)
        {
            var builder = new StringBuilder();
            builder.Append("Indices X:" + CsvFormatter.ConvertToCsv(xIndices) +
                           ";Y:" + CsvFormatter.ConvertToCsv(yIndices) +
                           (string.IsNullOrEmpty(positionUnits) ? "" : ";Units:" + positionUnits));

            foreach (var positionData in positionsData)
            {
                var positionStrings = positionData.Value
                    .Select(x => string.IsNullOrEmpty(x) ? "-" : x);

                if (positionData.Value.Any())
                {
                    builder.AppendLine()
                        .Append(PositionHelpers.GetPositionId(positionData.Key - 1, Width) + " " + string.Join(" ", positionStrings));
                }
            }

            return builder.ToString();
        }

        private static void GetScanMatrixPositionIndices(Worksheet wellWorksheet, int rowStart,
            out string[] xIndices, out string[] yIndices)
        {
            xIndices = GetScanMatrixPositionXIndices(wellWorksheet, rowStart);
            yIndices = GetScanMatrixPositionYIndices(wellWorksheet, rowStart);
        }

        /// <summary>
        /// The do-while reads column 2 of the header row before any check, so at least one X index
        /// is returned even if that cell is empty. Reading stops at the first empty cell after it.
        /// </summary>
        private static string[] GetScanMatrixPositionXIndices(Worksheet wellWorksheet, int rowStart)
        {
            int i = rowStart - 1;
            int j = 2;
            var indices = new List<string>();

            do
            {
                indices.Add(wellWorksheet.Cells[i, j].StringValue);
                j++;
            } while (!string.IsNullOrEmpty(wellWorksheet.Cells[i, j].StringValue));

            return indices.ToArray();
        }

        /// <summary>
        /// Reads column 1 downward from rowStart for as long as the next row's column 0 is empty,
        /// which gives the Y labels of the first position's block. An empty column-1 cell stops the
        /// reading early.
        /// </summary>
        private static string[] GetScanMatrixPositionYIndices(Worksheet wellWorksheet, int rowStart)
        {
            int i = rowStart;
            var indices = new List<string>();

            do
            {
                string tmp = wellWorksheet.Cells[i, 1].StringValue;
                if (string.IsNullOrEmpty(tmp))
                {
                    break;
                }

                indices.Add(tmp);
                i++;

            } while (string.IsNullOrEmpty(wellWorksheet.Cells[i, 0].StringValue));

            return indices.ToArray();
        }
    }
}
