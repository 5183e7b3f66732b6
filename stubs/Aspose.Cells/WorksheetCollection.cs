// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Aspose.Cells
{
    /// <summary>
    /// The worksheets of a workbook, in order.
    /// </summary>
    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook workbook;
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        internal WorksheetCollection(Workbook workbook)
        {
            this.workbook = workbook;
            foreach (var sheet in workbook.Book.Worksheets)
                this.sheets.Add(new Worksheet(workbook, sheet));
        }

        public int Count => this.sheets.Count;

        public Worksheet this[int index] => this.sheets[index];

        /// <summary>The sheet of that name (case-insensitive), or null.</summary>
        public Worksheet this[string sheetName] =>
            this.sheets.FirstOrDefault(s => string.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase));

        /// <summary>Adds a sheet with the next free name "SheetN" and gives its index.</summary>
        public int Add()
        {
            this.Add(null);
            return this.sheets.Count - 1;
        }

        /// <summary>Adds a sheet; an empty name gets the next free "SheetN".</summary>
        public Worksheet Add(string sheetName)
        {
            if (string.IsNullOrEmpty(sheetName))
            {
                int n = this.sheets.Count + 1;
                while (this[$"Sheet{n}"] != null)
                    n++;
                sheetName = $"Sheet{n}";
            }

            var sheet = new Worksheet(this.workbook, this.workbook.Book.AddWorksheet(sheetName));
            this.sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator<Worksheet> GetEnumerator() => this.sheets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
