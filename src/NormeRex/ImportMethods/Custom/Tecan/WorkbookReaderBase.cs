/*
 * Shared row-scanning and cell-reading helpers over one worksheet, used by the Tecan readers.
 * FindAll and FindAllBackwards lazily yield one result per row that satisfies a row-number
 * predicate. They pass the row by reference to a converter that may move it. FindRow and
 * FindRowBackwards return the first row whose trimmed column text satisfies a string predicate, or
 * -1. The cell readers return trimmed strings, or doubles and ints taken from numeric cells or
 * parsed with the invariant culture, with null when there is no value. ParseScanArea and the
 * exception factories give derived readers common parsing and error handling.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class WorkbookReaderBase
    {
        /// <summary>
        /// Converters receive the row by reference so they can consume a multi-row block; the scan
        /// continues one step past the row they leave behind.
        /// </summary>
        protected delegate T RowDataConverter<out T>(ref int row);

        protected Worksheet Worksheet { get; }

        public WorkbookReaderBase(Worksheet worksheet)
        {
            Worksheet = worksheet ?? throw new ArgumentNullException(nameof(worksheet));
        }

        protected IEnumerable<int> FindAll(Func<int, bool> predicate)
        {
            return FindAll(predicate, (ref int row) => row);
        }

        /// <summary>
        /// Iterator: rows are tested only as the caller pulls results, and a converter that moves i
        /// forward makes the loop skip the rows it consumed.
        /// </summary>
        protected IEnumerable<T> FindAll<T>(Func<int, bool> predicate, RowDataConverter<T> converter)
        {
            for (int i = 0; i < Worksheet.Cells.MaxDataRow; i++)
            {
                if (predicate(i))
                {
                    yield return converter(ref i);
                }
            }
        }

        protected IEnumerable<int> FindAllBackwards(Func<int, bool> predicate)
        {
            return FindAllBackwards(predicate, (ref int row) => row);
        }

        /// <summary>
        /// Same as FindAll but running from the last data row down to row 0; a converter that moves
        /// i down skips rows in this direction.
        /// </summary>
        protected IEnumerable<T> FindAllBackwards<T>(Func<int, bool> predicate, RowDataConverter<T> converter)
        {
            for (int i = Worksheet.Cells.MaxDataRow; i > -1; i--)
            {
                if (predicate(i))
                {
                    yield return converter(ref i);
                }
            }
        }

        protected int FindRowExact(string key, int startRow = 0)
        {
            // string.Equals is null-safe, so empty cells simply fail to match.
            return FindRow(v => string.Equals(key, v), startRow);
        }

        protected int FindRowStartWith(string key, int startRow = 0, int? column = null)
        {
            return FindRow(v => v.StartsWith(key), startRow, column);
        }

        /// <summary>
        /// Scans one column, defaulting to 0, from startRow through the last data row, and returns
        /// the first matching row or -1.
        /// </summary>
        protected int FindRow(Func<string, bool> predicate, int startRow = 0, int? column = null)
        {
            for (int i = startRow; i <= Worksheet.Cells.MaxDataRow; i++)
            {
                var stringValue = GetStringValue(i, column ?? 0);
                if (predicate(stringValue))
                {
                    return i;
                }
            }

            return -1;
        }

        protected int FindRowBackwards(Func<string, bool> predicate, int? startRow = null)
        {
            // startRow is inclusive. Null cells are skipped before the predicate runs, so
            // predicates need not handle null.
            for (int i = startRow ?? Worksheet.Cells.MaxDataRow; i > -1; i--)
            {
                var stringValue = GetStringValue(i, 0);
                if (stringValue != null && predicate(stringValue))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Numeric cells return their value. Text is parsed with the invariant culture, so "1.5"
        /// gives 1.5, while "1,5" fails and yields null, as does a missing cell.
        /// </summary>
        protected double? GetDoubleValue(int row, int column)
        {
            var cell = Worksheet.Cells[row, column];
            return cell?.IsNumericValue == true ? cell.DoubleValue : double.TryParse(cell?.StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double db) ? db : null;
        }

        protected double? GetDoubleValue(CellLocation cellLocation)
        {
            var cell = Worksheet.Cells[cellLocation.Row, cellLocation.Column];
            return cell?.IsNumericValue == true ? cell.DoubleValue : double.TryParse(cell?.StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double db) ? db : null;
        }

        /// <summary>
        /// NumberStyles.Number accepts thousands separators and a decimal point, so "1,000" gives
        /// 1000 and "2.0" gives 2, but "2.5" yields null.
        /// </summary>
        protected int? GetIntValue(int row, int column)
        {
            var cell = Worksheet.Cells[row, column];
            return cell?.IsNumericValue == true ? cell.IntValue : int.TryParse(cell?.StringValue, NumberStyles.Number, CultureInfo.InvariantCulture, out int i) ? i : null;
        }

        protected string GetStringValue(int row, int column)
        {
            // Returns null when the cell or its text is null and trimmed text otherwise, which
            // every exact-match search relies on.
            return Worksheet.Cells[row, column]?.StringValue?.Trim();
        }

        protected static Exception GetUnrecognizedDimensionsError()
        {
            return new NotSupportedException("Dimensions not recognized.");
        }

        protected static Exception GetUnrecognizedTypeError()
        {
            return new NotSupportedException("The matrix type is not recognized.");
        }

        protected static Exception GetUnrecognizedScanAreaError()
        {
            return new NotSupportedException("The scan area is not recognized.");
        }

        /// <summary>
        /// Looks upward from row for the nearest column-0 "Area Scan" row and reads its column 4;
        /// "3 x 3" splits on 'x' into width 3 and height 3. It throws the scan-area error when
        /// there is no such row, when the part count is not two, or when a part is not an integer.
        /// </summary>
        protected PlateDimensions ParseScanArea(int row)
        {
            var plateInfoRow = FindRowBackwards(s => s.Equals("Area Scan"), row);
            if (plateInfoRow == -1)
                throw GetUnrecognizedScanAreaError();

            var scanAreaValue = GetStringValue(plateInfoRow, 4).Split('x').Select(x => x.Trim()).ToArray();
            if (scanAreaValue.Length != 2)
                throw GetUnrecognizedScanAreaError();

            if (!int.TryParse(scanAreaValue[0], out int width))
                throw GetUnrecognizedScanAreaError();

            if (!int.TryParse(scanAreaValue[1], out int height))
                throw GetUnrecognizedScanAreaError();

            return new PlateDimensions(width, height);
        }
    }
}
