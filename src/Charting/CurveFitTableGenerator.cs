/*
 * Builds one sample table from a curve-fit table. The constructor first overwrites table
 * properties from the transform content's settings. GenerateTableData then walks the rows by index
 * and, within each row, the parameters in FormatParametersOrder. Each cell is taken from a string
 * column or formatted from a double column. The number format for the value and error rows comes
 * from GetNumberFormatting, which reads type and precision properties on the table. The table
 * passed in is changed in place and reused on every generation call.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;
using NormeRex.PlugIns;

namespace Charting
{
    class CurveFitTableGenerator : TransformContentGeneratorBase
    {
        /// <summary>
        /// The curve-fit table after settings have been applied, read on every GenerateTableData
        /// call.
        /// </summary>
        private readonly SimpleCurveFitTable _table;
        /// <summary>
        /// Double columns named here are written as whole numbers with the "#" format instead of
        /// going through GetNumberFormatting.
        /// </summary>
        private readonly string[] _decimalPlacesRows = { "Rank" };
        private const string DECIMAL_PLACES_COLUMN_NAME = "DecimalPlaces";

        public CurveFitTableGenerator(IGeneratorContext generatorContext, ICalculationLoggerBase log, TransformContentReportContent transformContentReportContent, SimpleCurveFitTable simpleCurveFitTable, int zContainerNum)
            : base(generatorContext, log, transformContentReportContent, zContainerNum)
        {
            _table = TransformSimpleCurveFitTableContent(transformContentReportContent, simpleCurveFitTable);
        }

        protected override IEnumerable<ITableData> GenerateTableData(string transformContentId)
        {
            var id = StringConcatenator2.JoinNoteText(transformContentId, _table.ID);

            var currSample = new SampleTableData
            {
                Id = id,
                ColumnHeaders = _table.Headers.Select(x => new SampleTableData.Header { HeaderName = x }).ToList(),
                AutoFitExcel = true
            };

            var rows = new List<SampleTableData.Row>();
            // The first double column sets the row count, so at least one double column must exist
            // and each column used must have that many entries.
            var numRows = _table.DoublesColumns.First().Value.Count;
            for (var i = 0; i < numRows; i++)
            {
                var cells = new List<string>();
                foreach (var p in _table.FormatParametersOrder)
                {
                    List<string> rowValues;
                    // A string column wins over a double column of the same name, and a parameter
                    // found in neither map adds no cell to the row.
                    if (_table.StringColumns.TryGetValue(p, out rowValues))
                    {
                        cells.Add(rowValues[i]);
                    }
                    else if (_table.DoublesColumns.ContainsKey(p))
                    {
                        if (_decimalPlacesRows.Contains(p))
                        {
                            // The "#" custom format rounds to a whole number, so 2.6 becomes "3".
                            cells.Add(_table.DoublesColumns[p][i].ToString("#"));
                        }
                        else
                        {
                            cells.Add(FormatRowValueForColumnHeader(_table.DoublesColumns[p][i], p, _table));
                        }
                    }
                }
                rows.Add(new SampleTableData.Row { Cells = new List<Cell>(from cell in cells select new Cell(cell, false)) });
            }
            Log?.Write($"Generated {rows.Count} row{(rows.Count == 1 ? "" : "s")}");

            // Bolding is skipped when there are no rows, so an empty table is still returned.
            if (_table.FirstRowIsBold)
            {
                var firstRow = rows.FirstOrDefault();
                if (firstRow != null)
                {
                    firstRow.IsBold = true;
                }
            }
            Log?.Write($"First Row Is Bold: {_table.FirstRowIsBold}");

            currSample.Rows = rows;
            // A null alignment leaves the new table data's own default in place.
            if (_table.ElementAlignment != null)
                currSample.ElementAlignment = _table.ElementAlignment;

            yield return currSample;
        }

        private string FormatRowValueForColumnHeader(double number, string rowHeader, SimpleCurveFitTable table)
        {
            var numberFormatting = GetNumberFormatting(rowHeader, table);

            return DoubleFormatting.Format(number, numberFormatting);
        }

        /// <summary>
        /// Starts from the default formatting and changes it only for the "Value" and "+/- Error"
        /// rows, so any other header keeps the default. For those two rows, any non-blank type
        /// replaces the precision, but only the type "DecimalPlaces" switches to decimal places.
        /// Type "DecimalPlaces" with precision 3 gives three decimal places, while another
        /// non-blank type with precision 3 keeps the default type with precision 3.
        /// </summary>
        private NumericalFormatting GetNumberFormatting(string rowHeader, SimpleCurveFitTable table)
        {
            var numberFormatting = DoubleFormatting.DefaultMtaFormatting;

            switch (rowHeader)
            {
                case "Value":
                    if (!string.IsNullOrWhiteSpace (table.ValueFormattingType))
                    {
                        if (table.ValueFormattingType == DECIMAL_PLACES_COLUMN_NAME)
                        {
                            numberFormatting.Type = NumericalFormattingType.DecimalPlaces;
                        }
                        numberFormatting.Precision = table.ValueFormattingPrecision;
                    }                    
                    break;
                case "+/- Error":
                    if (!string.IsNullOrWhiteSpace(table.ErrorFormattingType))
                    {
                        if (table.ErrorFormattingType == DECIMAL_PLACES_COLUMN_NAME)
                        {
                            numberFormatting.Type = NumericalFormattingType.DecimalPlaces;
                        }
                        numberFormatting.Precision = table.ErrorFormattingPrecision;
                    }
                    break;
            }

            return numberFormatting;
        }

        private SimpleCurveFitTable TransformSimpleCurveFitTableContent(TransformContentReportContent transformContentReportContent, SimpleCurveFitTable table)
        {
            if (transformContentReportContent == null || !transformContentReportContent.Include || transformContentReportContent.Setting == null)
                return table;

            var oldSettings = transformContentReportContent.Setting;
            foreach (var setting in oldSettings)
            {
                byte state;
                // A value that parses as a byte, such as "1", is passed on as a byte, and anything
                // else, such as "1.5" or "true", is passed on as its string.
                if (byte.TryParse(setting.Value, out state))
                {
                    table.SetProperty(setting.Property, state);
                }
                else
                {
                    table.SetProperty(setting.Property, setting.Value);
                }
            }

            return table;
        }

    }
}
