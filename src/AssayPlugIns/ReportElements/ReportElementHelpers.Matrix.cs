using System;
using System.Linq;
using System.Xml.Linq;

namespace AssayPlugIns.ReportElements
{
    // The builder Analysis/QuantitativeBase.cs calls for its matrix sheet.
    public static partial class ReportElementHelpers
    {
        /// <summary>
        /// A matrix laid out as the plate: a row of the layout's height a "Row" of its width's cells, each cell the
        /// element the function gives for its column and row (zero-based), on the sheet given.
        /// </summary>
        public static XElement NewMatrix(string id, int width, int height, string targetSheetName, Func<int, int, XElement> colElement)
        {
            return new XElement("Matrix",
                                NewAttributeId(id),
                                NewAttributeSheetNameIfSpecified(targetSheetName),
                                Enumerable.Range(0, height).Select(row =>
                                    new XElement("Row", Enumerable.Range(0, width).Select(col => colElement(col, row)))));
        }
    }
}
