/*
 * Turns the block of worksheet cells behind one import operation into a measurement matrix.
 * Endpoint grids are read cell by cell into a one-dimensional matrix, with non-numeric cells as
 * empty points. Kinetic and spectrum blocks are rewritten as text, one line per well: a well id
 * followed by "x;y" pairs. That text is handed to the Parse extension, set up for a single
 * kinetics or spectrum result. The versioned matrix parsers choose which routine to call for each
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using Aspose.Cells;
using NormeRex.Data.Persistence;
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.MatrixParserVersions
{
    internal class MatrixParserCommon
    {
        /// <summary>
        /// Each well takes two rows. For every column from C up to the first empty top-row cell,
        /// the top-row value and the next-row value in that column form one pair. Wells get ids
        /// from a counter passed with layoutWidth to GetPositionId. The block ends when column A of
        /// the next row pair is empty.
        /// </summary>
        internal static IMatrix<double> ParseKineticWithHorizontalOrientation(Worksheet wellWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            StringBuilder sb = new StringBuilder();
            int row = operation.RowStart;
            int measurementCounter = 0;
            while (!String.IsNullOrEmpty(wellWorksheet.Cells[row, 0].StringValue))
            {
                if (row != operation.RowStart)
                    sb.AppendLine();

                sb.Append(PositionHelpers.GetPositionId(measurementCounter++, layoutWidth));
                sb.Append(" ");

                int column = 2;
                while (!String.IsNullOrEmpty(wellWorksheet.Cells[row, column].StringValue))
                {
                    sb.Append(String.Format("{0};{1}", wellWorksheet.Cells[row, column].StringValue, wellWorksheet.Cells[row+1, column++].StringValue));
                    sb.Append(" ");
                }

                row+=2;
            }
            // The text is parsed against a single kinetics-result matrix definition, and element
            // [0][0] of the result is returned.
            return sb.ToString().Parse(new SupportedMeasurements(new NormeRex.Data.Xml.assayMatrix[] { new NormeRex.Data.Xml.assayMatrix() { Type=NormeRex.Data.Xml.assayMatrixType.KineticsResult } }, layoutWidth, layoutHeight, false, false), null, null, false, true)[0][0];
        }

        /// <summary>
        /// Consecutive rows sharing the same column-A label make up one well. Each row gives one
        /// pair: the value in column C and the value in the operation's ColumnIndex column. The
        /// well id comes from the counter, not from the label, and the block ends at the first
        /// empty label.
        /// </summary>
        internal static IMatrix<double> ParseKineticWithVerticalOrientation(Worksheet wellWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            StringBuilder sb = new StringBuilder();
            int row = operation.RowStart;
            int measurementCounter = 0;
            while (!String.IsNullOrEmpty(wellWorksheet.Cells[row, 0].StringValue))
            {
                if (row != operation.RowStart)
                    sb.AppendLine();
                string operationName = wellWorksheet.Cells[row, 0].StringValue;

                sb.Append(PositionHelpers.GetPositionId(measurementCounter++, layoutWidth));
                sb.Append(" ");
                
                while (wellWorksheet.Cells[row, 0].StringValue == operationName)
                {
                    sb.Append(String.Format("{0};{1}", wellWorksheet.Cells[row, 2].StringValue,wellWorksheet.Cells[row++, operation.ColumnIndex].StringValue));
                    sb.Append(" ");
                }
            }
            return sb.ToString().Parse(new SupportedMeasurements(new NormeRex.Data.Xml.assayMatrix[] { new NormeRex.Data.Xml.assayMatrix() { Type = NormeRex.Data.Xml.assayMatrixType.KineticsResult } }, layoutWidth, layoutHeight, false, false), null, null, false, true)[0][0];
        }

        /// <summary>
        /// Reads layoutHeight rows starting at RowStart and columns B through layoutWidth, row by
        /// row, so an 8 by 12 layout yields 96 values in that order. A cell that does not parse as
        /// a number becomes NaN.
        /// </summary>
        internal static Matrix1D<double> ParseEndpointMatrix(Worksheet plateWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight)
        {
            List<double> measurements = new List<double>();
            for (var row = operation.RowStart; row < operation.RowStart + layoutHeight; row++)
            {
                for (int column = 1; column <= layoutWidth; column++)
                {
                    double tempValue;
                    measurements.Add(Double.TryParse(plateWorksheet.Cells[row, column].StringValue, out tempValue) ? tempValue : Double.NaN);
                }
            }
            return CreateEndpointMatrix(measurements);
        }

        private static Matrix1D<double> CreateEndpointMatrix(List<double> values)
        {
            // Each value becomes a position holding one point. NaN becomes an empty point, so the
            // well keeps its place in the sequence.
            return new Matrix1D<double>(values.Select(x => { Position1D<double> p1d = new Position1D<double>(Enumerable.Empty<double>()); (p1d).Add(double.IsNaN(x) ? Point1D<double>.Empty : new Point1D<double>(x, false)); return p1d; }));
        }

        /// <param name="shiftColumn">In Hybrid card e.g. Abs, Luminiscence problem can arise, because first column contains
        /// readings about "sample Id", so first pairs of spectrum / value are in column "C".
        /// In the case of this problem shiftColumn = 1</param>
        internal static IMatrix<double> ParseSpectrumMatrix(Worksheet wellWorksheet, ImportOperation operation, int layoutWidth, int layoutHeight, int shiftColumn = 0)
        {
            StringBuilder sb = new StringBuilder();
            int row = operation.RowStart;
            List<string> wavelenghts = new List<string>();
            int column = 1 + shiftColumn;
            // Wavelength labels come from the row just above RowStart, starting at column B plus
            // shiftColumn and ending at the first empty header cell.
            while (!String.IsNullOrEmpty(wellWorksheet.Cells[row - 1, column].StringValue))
            {
                wavelenghts.Add(wellWorksheet.Cells[row - 1, column++].StringValue);
            }
            while (!String.IsNullOrEmpty(wellWorksheet.Cells[row, 0].StringValue))
            {
                if (row != operation.RowStart)
                    sb.AppendLine();
                // Unlike the kinetic routines, this one copies the well id from column A of each
                // row.
                sb.Append(wellWorksheet.Cells[row, 0].StringValue);
                sb.Append(" ");
                column = 1 + shiftColumn;
                while (!String.IsNullOrEmpty(wellWorksheet.Cells[row, column].StringValue))
                {
                    // The header index is the column minus 1 minus shiftColumn. With shiftColumn
                    // 1, the value in column C pairs with the first header, which is also in
                    // column C.
                    sb.Append(String.Format("{0};{1} ", wavelenghts[column - 1 - shiftColumn], wellWorksheet.Cells[row, column++].StringValue));
                }
                // Each row is one well; the block ends at the first row with an empty column A.
                ++row;
            }
            return sb.ToString().Parse(new SupportedMeasurements(new NormeRex.Data.Xml.assayMatrix[] { new NormeRex.Data.Xml.assayMatrix() { Type = NormeRex.Data.Xml.assayMatrixType.SpectrumResult } }, layoutWidth, layoutHeight, false, false), null, null, false, true)[0][0];
        }
    }
}
