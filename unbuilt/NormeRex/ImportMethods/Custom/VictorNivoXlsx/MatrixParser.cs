/*
 * Turns an Aspose.Cells workbook into numeric matrices, one for each import operation.
 * GetContainers looks up a parser for each operation's measurement type in a dictionary the caller
 * supplies, runs it on the named sheet, and collects the matrices and their names into one
 * Containers. Parsers start at the operation's RowStart and scan until the first empty cell,
 * usually in column 0 or the header row. Kinetic and spectrum parsers build text lines of the form
 * "position x;y x;y" and pass them to PmcExtensions.Parse. Endpoint parsers build a Matrix1D
 * directly, using NaN for cells that are missing or cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    static class MatrixParser
    {
        public static Containers<double> GetContainers(this Dictionary<MeasurementType, MatrixParserMethod> dictionary, Workbook wb, List<ImportOperation> operations, int layoutWidth, int layoutHeight)
        {
            var matrixList = new List<IMatrix<double>>();
            var matrixNames = new List<string>();
            foreach (var operation in operations)
            {
                // Operations with no parser for their type are skipped. The matrix list and the
                // name list stay index-aligned, but they can be shorter than the operation list.
                if (!dictionary.ContainsKey(operation.MeasurementType)) continue;

                var worksheet = wb.Worksheets[operation.SheetName];
                var result = dictionary[operation.MeasurementType].Invoke(worksheet, operation, layoutWidth, layoutHeight);
                matrixList.Add(result);
                matrixNames.Add(operation.MatrixName);
            }

            var container = new Container<double>(matrixList);
            return new Containers<double>(container, matrixNames);
        }

        /// <summary>
        /// For data that is not plate data, this defers to the shifted spectrum parser. For plate
        /// data, each MultiRowStart entry starts one plate block, and all blocks are merged into
        /// one spectrum matrix keyed by well.
        /// </summary>
        public static IMatrix<double> ParseKineticCanBeOnPlate(Worksheet wellWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            if (!operation.IsPlateData)
            {
                return ParseSpectrumMatrixWithShift(wellWorksheet, operation, layoutWidth, layoutHeight);
            }

            var results = new Dictionary<string, List<string>>();

            const int plateNumberColumn = 3;
            const int indexColumn = 1;
            // 1. find number of plate
            foreach (var plateStartRowIdx in operation.MultiRowStart)
            {
                // The plate number sits three rows above the block start, in column 3. If any
                // block's number fails to parse, the whole method returns null.
                var plateNumberRow = plateStartRowIdx - 3;
                double d;
                if (!double.TryParse(wellWorksheet.Cells[plateNumberRow, plateNumberColumn].StringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return null;
                // 2. find values
                int plateRowIdx;
                // Row labels are in column 0, and rows are read until that label is empty.
                for (plateRowIdx = plateStartRowIdx; !string.IsNullOrEmpty(wellWorksheet.Cells[plateRowIdx, indexColumn - 1].StringValue); plateRowIdx++)
                {
                    // Column headers are in the row just above the block. Columns are read from
                    // column 1 until the first empty header cell.
                    for (int plateColumnIdx = indexColumn; !string.IsNullOrEmpty(wellWorksheet.Cells[plateStartRowIdx - 1, plateColumnIdx].StringValue); plateColumnIdx++)
                    {
                        var cellValue = wellWorksheet.Cells[plateRowIdx, plateColumnIdx].StringValue;
                        // An empty value adds nothing, so a well missing from one plate simply has
                        // one point fewer.
                        if (string.IsNullOrEmpty(cellValue))
                        {
                            continue;
                        }

                        // The well key joins the row label and the column header, for example "B"
                        // + "7" gives "B7". The same well in later blocks therefore adds to the
                        // same list.
                        var key = wellWorksheet.Cells[plateRowIdx, indexColumn - 1].StringValue + wellWorksheet.Cells[plateStartRowIdx - 1, plateColumnIdx].StringValue;
                        if (!results.ContainsKey(key))
                        {
                            results.Add(key, new List<string>());
                        }

                        // Each point pairs the plate number with the cell text. For example, plate
                        // 2 with value 0.41 gives "2;0.41".
                        results[key].Add(string.Format("{0};{1}", d.ToString(CultureInfo.CurrentCulture), wellWorksheet.Cells[plateRowIdx, plateColumnIdx].StringValue));
                    }
                }
            }

            // 3. join all
            var resultsList = results.Select(pair => pair.Key + " " + string.Join(" ", pair.Value));
            // Each line becomes "key p;v p;v …". The joined text is parsed as a Spectrum matrix,
            // and the first matrix of the first container is returned.
            var container = NormeRex.Data.Persistence.PmcExtensions.Parse(string.Join(Environment.NewLine, resultsList), new SupportedMeasurements(new[] { new assayMatrix { Type = assayMatrixType.Spectrum } }, layoutWidth, layoutHeight), null);
            return container[0][0];
        }

        public static IMatrix<double> ParseKineticWithHorizontalOrVerticalOrientation(Worksheet worksheet, ImportOperation importOperation, int layoutWidth, int layoutHeight)
        {
            // Any non-default Technology selects the horizontal layout. Only the default value
            // selects the vertical layout.
            return importOperation.Technology != default(DetectionTechnology) ?
                ParseKineticWithHorizontalOrientation(worksheet, importOperation, layoutWidth, layoutHeight) :
                ParseKineticWithVerticalOrientation(worksheet, importOperation, layoutWidth, layoutHeight);
        }

        /// <summary>
        /// Each well takes two rows. The first row holds x values from column 2 onward, and the row
        /// below holds the matching y values in the same columns.
        /// </summary>
        private static IMatrix<double> ParseKineticWithHorizontalOrientation(Worksheet wellWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            var sb = new StringBuilder();
            var rowIdx = operation.RowStart;
            var positionNumber = 0;
            while (!string.IsNullOrEmpty(wellWorksheet.Cells[rowIdx, 0].StringValue))
            {
                // A line break goes before every well except the first, so the text has no blank
                // first line.
                if (rowIdx != operation.RowStart)
                {
                    sb.AppendLine();
                }
                // Position ids are given in order from 0 and do not come from the text in column
                // 0.
                sb.Append(PositionHelpers.GetPositionId(positionNumber++, layoutWidth));
                sb.Append(" ");
                var colIdx = 2;
                // Columns end at the first empty cell in the x row. The y cell below is read even
                // when it is empty.
                while (!string.IsNullOrEmpty(wellWorksheet.Cells[rowIdx, colIdx].StringValue))
                {
                    sb.Append(string.Format("{0};{1}", wellWorksheet.Cells[rowIdx, colIdx].StringValue, wellWorksheet.Cells[rowIdx + 1, colIdx++].StringValue));
                    sb.Append(" ");
                }
                // Skips over the y row to reach the next well's x row.
                rowIdx += 2;
            }

            var container = NormeRex.Data.Persistence.PmcExtensions.Parse(sb.ToString(), new SupportedMeasurements(new[] { new assayMatrix { Type = assayMatrixType.Kinetics } }, layoutWidth, layoutHeight), null);
            return container[0][0];
        }

        /// <summary>
        /// Consecutive rows with the same column 0 label form one well. Each row gives one point: x
        /// from column 2 and y from operation.ColumnIndex.
        /// </summary>
        private static IMatrix<double> ParseKineticWithVerticalOrientation(Worksheet wellWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            var sb = new StringBuilder();
            var rowIdx = operation.RowStart;
            var positionNumber = 0;
            while (!string.IsNullOrEmpty(wellWorksheet.Cells[rowIdx, 0].StringValue))
            {
                if (rowIdx != operation.RowStart)
                {
                    sb.AppendLine();
                }
                var pos = wellWorksheet.Cells[rowIdx, 0].StringValue;
                // As in the horizontal layout, ids come from a counter, not from the label in
                // column 0.
                sb.Append(PositionHelpers.GetPositionId(positionNumber++, layoutWidth));
                sb.Append(" ");
                // This stops as soon as the label changes. An empty label also ends the outer
                // loop.
                while (wellWorksheet.Cells[rowIdx, 0].StringValue == pos)
                {
                    sb.Append(string.Format("{0};{1}", wellWorksheet.Cells[rowIdx, 2].StringValue, wellWorksheet.Cells[rowIdx++, operation.ColumnIndex].StringValue));
                    sb.Append(" ");
                }
            }

            var container = NormeRex.Data.Persistence.PmcExtensions.Parse(sb.ToString(), new SupportedMeasurements(new[] { new assayMatrix { Type = assayMatrixType.Kinetics } }, layoutWidth, layoutHeight), null);
            return container[0][0];
        }

        /// <summary>
        /// Plate data is read as a grid. Otherwise each row lists one well: its label in column 0
        /// and its value in column 1.
        /// </summary>
        public static IMatrix<double> ParseEndpointMatrixList(Worksheet plateWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            if (operation.IsPlateData)
            {
                return ParseEndpointMatrix(plateWorksheet, operation, layoutWidth, layoutHeight);
            }

            // Every well starts as NaN, so wells the list never mentions become empty points.
            var values = Enumerable.Repeat(double.NaN, layoutHeight * layoutWidth).ToList();
            for (int i = operation.RowStart; !string.IsNullOrEmpty(plateWorksheet.Cells[i, 0].StringValue); i++)
            {
                // The label is turned into a zero-based index by subtracting one from
                // ToPositionNum. A label seen twice keeps its last value.
                var position = PositionHelpers.ToPositionNum(plateWorksheet.Cells[i, 0].StringValue, layoutWidth, layoutHeight) - 1;
                double d;
                // This TryParse has no culture argument, so it uses the current culture.
                values[position] = double.TryParse(plateWorksheet.Cells[i, 1].StringValue, out d) ? d : double.NaN;
            }

            return CreateEndpointMatrix(values);
        }

        /// <summary>
        /// Reads a fixed block of layoutHeight rows from RowStart and columns 1 to layoutWidth, row
        /// by row; column 0 is not read. For example, a height of 8 and a width of 12 gives 96
        /// values in order A1…A12, B1…
        /// </summary>
        public static IMatrix<double> ParseEndpointMatrix(Worksheet plateWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            var values = new List<double>();
            for (int i = operation.RowStart; i < operation.RowStart + layoutHeight; i++)
            {
                for (int j = 1; j <= layoutWidth; j++)
                {
                    double d;
                    values.Add(double.TryParse(plateWorksheet.Cells[i, j].StringValue, out d) ? d : double.NaN);
                }
            }

            return CreateEndpointMatrix(values);
        }

        /// <summary>
        /// Each value becomes a position holding one point. NaN becomes Point1D.Empty, so the
        /// number of positions always equals the number of input values.
        /// </summary>
        private static IMatrix<double> CreateEndpointMatrix(List<double> values)
        {
            return new Matrix1D<double>(values.Select(x =>
            {
                var temp = new Position1D<double>(Enumerable.Empty<double>());
                temp.Add(double.IsNaN(x) ? Point1D<double>.Empty : new Point1D<double>(x));
                return temp;
            }));
        }

        /// <summary>
        /// Data and headers start at column 2 instead of column 1.
        /// </summary>
        public static IMatrix<double> ParseSpectrumMatrixWithShift(Worksheet wellWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            return ParseSpectrumMatrix(wellWorksheet, operation, layoutWidth, layoutHeight, 1);
        }

        public static IMatrix<double> ParseSpectrumMatrixWithoutShift(Worksheet wellWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            return ParseSpectrumMatrix(wellWorksheet, operation, layoutWidth, layoutHeight, 0);
        }

        /// <summary>
        /// Headers come from the row above RowStart, starting at column 1+shiftColumn and ending at
        /// the first empty cell.
        /// </summary>
        private static IMatrix<double> ParseSpectrumMatrix(Worksheet wellWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight, int shiftColumn)
        {
            var sbDataString = new StringBuilder();
            var startRowIndex = operation.RowStart;
            List<string> headerStrings = new List<string>();
            {
                var headerColIndex = 1 + shiftColumn;
                while (!string.IsNullOrEmpty(wellWorksheet.Cells[startRowIndex - 1, headerColIndex].StringValue))
                {
                    headerStrings.Add(wellWorksheet.Cells[startRowIndex - 1, headerColIndex++].StringValue);
                }
            }

            for (; !string.IsNullOrEmpty(wellWorksheet.Cells[startRowIndex, 0].StringValue); startRowIndex++)
            {
                if (startRowIndex != operation.RowStart)
                {
                    sbDataString.AppendLine();
                }

                // Unlike the kinetic parsers, the label in column 0 is used as the position id
                // exactly as written.
                sbDataString.Append(wellWorksheet.Cells[startRowIndex, 0].StringValue);
                sbDataString.Append(" ");

                var rowIdx = 1 + shiftColumn;
                while (!string.IsNullOrEmpty(wellWorksheet.Cells[startRowIndex, rowIdx].StringValue))
                {
                    // The value at a column is paired with the header at the same offset. With
                    // shift 1, column 3 uses header index 1, the second header. Values past the
                    // last header are written without an x part.
                    var pair = headerStrings.ElementAtOrDefault(rowIdx - 1 - shiftColumn);
                    // The trailing space in the value separates this point from the next.
                    var value = string.Format("{0} ", wellWorksheet.Cells[startRowIndex, rowIdx++].StringValue);
                    sbDataString.Append(pair != null ? string.Format("{0};{1}", pair, value) : value);
                }
            }

            var container = NormeRex.Data.Persistence.PmcExtensions.Parse(sbDataString.ToString(),
                new SupportedMeasurements(new[] { new assayMatrix { Type = assayMatrixType.Spectrum } },
                    layoutWidth,
                    layoutHeight),
                null);

            return container[0][0];
        }

        /// <summary>
        /// Data that is not plate data is read as an unshifted spectrum. Plate data is read as an
        /// endpoint grid.
        /// </summary>
        public static IMatrix<double> ParseSpectrumCanBeEndpointMatrix(Worksheet worksheet, ImportOperation importOperation, int layoutWidth, int layoutHeight)
        {
            if (!importOperation.IsPlateData)
            {
                return ParseSpectrumMatrixWithoutShift(worksheet, importOperation, layoutWidth, layoutHeight);
            }

            return ParseEndpointMatrix(worksheet, importOperation, layoutWidth, layoutHeight);
        }
    }
}
