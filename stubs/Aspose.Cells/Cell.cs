// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Globalization;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// One cell (zero-based row and column) of a worksheet; reads and writes the ClosedXML cell.
    /// </summary>
    public class Cell
    {
        private readonly Worksheet worksheet;

        internal Cell(Worksheet worksheet, int row, int column)
        {
            if (row < 0 || row > CellsHelper.MaxRowIndex || column < 0 || column > CellsHelper.MaxColumnIndex)
                throw new ArgumentOutOfRangeException(row < 0 || row > CellsHelper.MaxRowIndex ? nameof(row) : nameof(column));
            this.worksheet = worksheet;
            this.Row = row;
            this.Column = column;
        }

        internal IXLCell XL => this.worksheet.XL.Cell(this.Row + 1, this.Column + 1);

        public Worksheet Worksheet => this.worksheet;

        public int Row { get; }

        public int Column { get; }

        /// <summary>The A1 name, e.g. "C4".</summary>
        public string Name => CellsHelper.CellIndexToName(this.Row, this.Column);

        /// <summary>
        /// The value: null, a string, a double, a bool or a DateTime. Setting a number of any
        /// type stores a double; an empty string clears the value.
        /// </summary>
        public object Value
        {
            get => ToObject(this.GetXLValue());
            set => this.PutValue(value);
        }

        public CellValueType Type
        {
            get
            {
                var value = this.GetXLValue();
                switch (value.Type)
                {
                    case XLDataType.Blank: return CellValueType.IsNull;
                    case XLDataType.Boolean: return CellValueType.IsBool;
                    case XLDataType.Number: return CellValueType.IsNumeric;
                    case XLDataType.DateTime:
                    case XLDataType.TimeSpan: return CellValueType.IsDateTime;
                    case XLDataType.Error: return CellValueType.IsError;
                    default: return CellValueType.IsString;
                }
            }
        }

        public bool IsNumericValue
        {
            get
            {
                var type = this.GetXLValue().Type;
                return type == XLDataType.Number || type == XLDataType.DateTime || type == XLDataType.TimeSpan;
            }
        }

        public double DoubleValue
        {
            get
            {
                var value = this.GetXLValue();
                if (value.IsUnifiedNumber)
                    return value.GetUnifiedNumber();
                if (value.IsBoolean)
                    return value.GetBoolean() ? 1 : 0;
                if (value.IsBlank)
                    return 0;
                return double.Parse(this.StringValue, NumberStyles.Float, CultureInfo.CurrentCulture);
            }
        }

        public int IntValue => (int)this.DoubleValue;

        /// <summary>The value as shown: formatted by the cell's number format; "" when empty.</summary>
        public string StringValue
        {
            get
            {
                try
                {
                    return this.XL.GetFormattedString(CultureInfo.CurrentCulture) ?? string.Empty;
                }
                catch (Exception)
                {
                    return ToObject(this.GetXLValue())?.ToString() ?? string.Empty;
                }
            }
        }

        public string DisplayStringValue => this.StringValue;

        /// <summary>The formula with its leading "=", or null.</summary>
        public string Formula
        {
            get
            {
                var cell = this.XL;
                return cell.HasFormula ? "=" + cell.FormulaA1 : null;
            }
            set
            {
                var cell = this.XL;
                if (string.IsNullOrEmpty(value))
                    cell.Clear(XLClearOptions.Contents);
                else
                    cell.FormulaA1 = value.StartsWith("=", StringComparison.Ordinal) ? value.Substring(1) : value;
                this.worksheet.Cells.Touch();
            }
        }

        public bool IsMerged => this.XL.IsMerged();

        public void PutValue(string value)
        {
            this.PutValue((object)value);
        }

        public void PutValue(double value)
        {
            this.PutValue((object)value);
        }

        public void PutValue(int value)
        {
            this.PutValue((object)value);
        }

        public void PutValue(bool value)
        {
            this.PutValue((object)value);
        }

        public void PutValue(DateTime value)
        {
            this.PutValue((object)value);
        }

        public void PutValue(object value)
        {
            var cell = this.XL;
            switch (value)
            {
                case null:
                    cell.Value = Blank.Value;
                    break;
                case string text:
                    cell.Value = text.Length == 0 ? Blank.Value : (XLCellValue)text;
                    break;
                case bool flag:
                    cell.Value = flag;
                    break;
                case DateTime date:
                    cell.Value = date;
                    break;
                case TimeSpan time:
                    cell.Value = time;
                    break;
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case float _:
                case double _:
                case decimal _:
                    cell.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;
                default:
                    cell.Value = Convert.ToString(value, CultureInfo.CurrentCulture);
                    break;
            }

            this.worksheet.Cells.Touch();
        }

        /// <summary>A copy of the cell's format.</summary>
        public Style GetStyle()
        {
            return Style.FromXL(this.XL.Style, this.worksheet.Workbook);
        }

        /// <summary>A copy of the cell's format (the flag makes no difference here).</summary>
        public Style GetStyle(bool checkBorders)
        {
            return this.GetStyle();
        }

        /// <summary>Replaces the cell's format with the style.</summary>
        public void SetStyle(Style style)
        {
            if (style == null)
                throw new ArgumentNullException(nameof(style));
            style.ApplyTo(this.XL.Style);
            this.worksheet.Cells.Touch();
        }

        /// <summary>The merged area that holds the cell, or null.</summary>
        public Range GetMergedRange()
        {
            var cell = this.XL;
            if (!cell.IsMerged())
                return null;
            var address = cell.MergedRange().RangeAddress;
            return new Range(
                this.worksheet,
                address.FirstAddress.RowNumber - 1,
                address.FirstAddress.ColumnNumber - 1,
                address.LastAddress.RowNumber - address.FirstAddress.RowNumber + 1,
                address.LastAddress.ColumnNumber - address.FirstAddress.ColumnNumber + 1);
        }

        /// <summary>The font of a run of the cell's text; changes to it format only that run.</summary>
        public FontSetting Characters(int startIndex, int length)
        {
            return new FontSetting(this, startIndex, length);
        }

        /// <summary>Width in pixels of the widest line of the shown text, in the cell's font.</summary>
        public int GetWidthOfValue()
        {
            return (int)Math.Ceiling(TextMeasure.TextWidthPixels(this.XL));
        }

        /// <summary>Height in pixels of the shown text, wrapped to the column width if the style wraps.</summary>
        public int GetHeightOfValue()
        {
            double width = 0;
            var merged = this.GetMergedRange();
            if (merged != null)
            {
                for (int c = merged.FirstColumn; c < merged.FirstColumn + merged.ColumnCount; c++)
                    width += this.worksheet.Cells.GetColumnWidthPixel(c);
            }
            else
            {
                width = this.worksheet.Cells.GetColumnWidthPixel(this.Column);
            }

            return (int)Math.Ceiling(TextMeasure.TextHeightPixels(this.XL, width));
        }

        private XLCellValue GetXLValue()
        {
            var cell = this.XL;
            if (!cell.HasFormula)
                return cell.Value;
            try
            {
                return cell.Value;
            }
            catch (Exception)
            {
                return cell.CachedValue;
            }
        }

        internal static object ToObject(XLCellValue value)
        {
            switch (value.Type)
            {
                case XLDataType.Blank: return null;
                case XLDataType.Boolean: return value.GetBoolean();
                case XLDataType.Number: return value.GetNumber();
                case XLDataType.Text: return value.GetText();
                case XLDataType.DateTime: return value.GetDateTime();
                case XLDataType.TimeSpan: return DateTime.FromOADate(value.GetUnifiedNumber());
                case XLDataType.Error: return value.ToString(CultureInfo.InvariantCulture);
                default: return null;
            }
        }

        public override string ToString()
        {
            return this.Name + ": " + this.StringValue;
        }
    }
}
