using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Data.ReportConverter
{
    public partial class TransformConfigurationConverter
    {
        /// <summary>
        /// A row of the title cell, then the matrix names as one bold comma separated cell, then
        /// merged cells up to the header width. A null name list gives an empty names cell.
        /// </summary>
        static TableRow GetMatricesRow(string title, IEnumerable<string> matrixNames)
        {
            var columns = new[]
            {
                new TableCell
                {
                    Text = new[] {title}
                },
                new TableCell
                {
                    Text = new[] {CsvFormatter.ConvertToCsv(matrixNames ?? Enumerable.Empty<string>(), Accessors.CultureHolder.Culture)},
                    Bold = true, BoldSpecified = true,
                    WrapText = true
                },
            };

            return new TableRow
            {
                Col = columns.Union(GetMergedCols(true, DefaultColNumForHeader - columns.Length)).ToArray(),
                AutoFit = true
            };
        }
    }
}
