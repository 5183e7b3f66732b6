// Stand-in for SpreadsheetGear (not served): workbook sets, workbooks and worksheets over ClosedXML workbooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ClosedXML.Excel;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear
{
    internal sealed class WorkbookSet : IWorkbookSet, IWorkbooks
    {
        private readonly object sync = new object();
        private readonly List<Workbook> workbooks = new List<Workbook>();

        public WorkbookSet(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; }
        public IWorkbooks Workbooks => this;
        public int Count => workbooks.Count;
        public IWorkbook this[int index] => workbooks[index];

        public void GetLock() => Monitor.Enter(sync);

        public void ReleaseLock() => Monitor.Exit(sync);

        public IWorkbook Add()
        {
            var book = new XLWorkbook();
            book.Worksheets.Add("Sheet1");
            return Add(new Workbook(this, book, "Book" + (workbooks.Count + 1), null));
        }

        public IWorkbook Open(string filename) => Add(new Workbook(this, Factory.Load(filename), Path.GetFileName(filename), Path.GetFullPath(filename)));

        private IWorkbook Add(Workbook workbook)
        {
            workbooks.Add(workbook);
            return workbook;
        }

        internal void Remove(Workbook workbook) => workbooks.Remove(workbook);

        public IEnumerator GetEnumerator() => workbooks.GetEnumerator();

        public void Dispose()
        {
            foreach (var workbook in workbooks.ToArray())
                workbook.Close();
        }
    }

    internal sealed class Workbook : IWorkbook, IWorksheets, ISheets, IWorkbookWindowInfo
    {
        private readonly List<Worksheet> sheets;
        private ISheet activeSheet;
        private IRange activeCell;
        private IRange rangeSelection;

        public Workbook(WorkbookSet set, XLWorkbook book, string name, string fullName)
        {
            WorkbookSetImpl = set;
            Book = book;
            Name = name;
            FullName = fullName ?? name;
            sheets = book.Worksheets.Select(ws => new Worksheet(this, ws)).ToList();
            activeSheet = sheets.FirstOrDefault();
        }

        internal XLWorkbook Book { get; }
        internal WorkbookSet WorkbookSetImpl { get; }
        public string Name { get; private set; }
        public string FullName { get; private set; }
        public IWorkbookSet WorkbookSet => WorkbookSetImpl;
        public IWorksheets Worksheets => this;
        public ISheets Sheets => this;
        public IWorkbookWindowInfo WindowInfo => this;
        public IWorksheet ActiveWorksheet => activeSheet as IWorksheet;

        public ISheet ActiveSheet
        {
            get => activeSheet;
            set => activeSheet = value ?? throw new ArgumentNullException(nameof(value));
        }

        public int Count => sheets.Count;
        IWorksheet IWorksheets.this[int index] => sheets[index];
        IWorksheet IWorksheets.this[string name] => Find(name);
        ISheet ISheets.this[int index] => sheets[index];
        ISheet ISheets.this[string name] => Find(name);

        internal Worksheet Find(string name) =>
            sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public IWorksheet Add()
        {
            var name = "Sheet" + (sheets.Count + 1);
            for (var i = sheets.Count + 1; Find(name) != null; i++)
                name = "Sheet" + i;
            var sheet = new Worksheet(this, Book.Worksheets.Add(name));
            sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator GetEnumerator() => sheets.GetEnumerator();

        // Window settings of the one window a view shows.
        public bool DisplayWorkbookTabs { get; set; } = true;
        public bool DisplayHorizontalScrollBar { get; set; } = true;
        public bool DisplayVerticalScrollBar { get; set; } = true;

        public IRange ActiveCell => activeCell ?? ActiveWorksheet?.Cells[0, 0];

        public IRange RangeSelection => rangeSelection ?? ActiveCell;

        internal void SetSelection(Range active, Range selection)
        {
            activeSheet = active.Sheet;
            activeCell = active;
            rangeSelection = selection;
        }

        public void Save()
        {
            if (!Path.IsPathRooted(FullName))
                throw new InvalidOperationException("The workbook has not been saved to a file yet: use SaveAs.");
            Book.SaveAs(FullName);
        }

        public void SaveAs(string filename, FileFormat fileFormat)
        {
            if (fileFormat != FileFormat.OpenXMLWorkbook && fileFormat != FileFormat.OpenXMLWorkbookMacroEnabled)
                throw new NotSupportedException($"The stand-in of SpreadsheetGear writes Open XML workbooks only, not {fileFormat}.");
            Book.SaveAs(filename);
            FullName = Path.GetFullPath(filename);
            Name = Path.GetFileName(filename);
        }

        public void Close()
        {
            WorkbookSetImpl.Remove(this);
            Book.Dispose();
        }
    }

    internal sealed class Worksheet : IWorksheet, IPageSetup, IWorksheetWindowInfo
    {
        public const int MaxRows = 1048576;
        public const int MaxColumns = 16384;

        private readonly Workbook workbook;

        public Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            this.workbook = workbook;
            Sheet = sheet;
        }

        internal IXLWorksheet Sheet { get; }
        internal Workbook Owner => workbook;

        public string Name
        {
            get => Sheet.Name;
            set => Sheet.Name = value;
        }

        public int Index => Sheet.Position - 1;
        public IWorkbook Workbook => workbook;
        public IWorkbookSet WorkbookSet => workbook.WorkbookSet;
        public IRange Cells => new Range(this, 0, 0, MaxRows - 1, MaxColumns - 1);
        public IRange Range => Cells;

        /// <summary>From A1 to the last cell in use (A1 alone on an empty sheet).</summary>
        public IRange UsedRange
        {
            get
            {
                var last = Sheet.LastCellUsed(XLCellsUsedOptions.All);
                return last == null
                    ? new Range(this, 0, 0, 0, 0)
                    : new Range(this, 0, 0, last.Address.RowNumber - 1, last.Address.ColumnNumber - 1);
            }
        }

        public bool ProtectContents
        {
            get => Sheet.IsProtected;
            set
            {
                if (value && !Sheet.IsProtected)
                    Sheet.Protect();
                else if (!value && Sheet.IsProtected)
                    Sheet.Unprotect();
            }
        }

        public IPageSetup PageSetup => this;
        public IWorksheetWindowInfo WindowInfo => this;
        public IShapes Shapes => new ShapeCollection(this);

        public void Select() => workbook.ActiveSheet = this;

        public IRange EvaluateRange(string reference) => EvaluateRanges(reference)?.FirstOrDefault();

        /// <summary>
        /// The ranges of a reference such as <c>Sheet1!$A$1:$B$2,C3</c>; null when it does not evaluate (an unknown sheet
        /// or a text that is no cell reference).
        /// </summary>
        public IRange[] EvaluateRanges(string reference)
        {
            if (string.IsNullOrWhiteSpace(reference))
                return null;

            var ranges = new List<IRange>();
            foreach (var part in SplitReferences(reference))
            {
                var sheet = this;
                var address = part.Trim();
                var bang = address.LastIndexOf('!');
                if (bang >= 0)
                {
                    var sheetName = address.Substring(0, bang).Trim();
                    var bracket = sheetName.IndexOf(']');
                    if (bracket >= 0)
                        sheetName = sheetName.Substring(bracket + 1);
                    sheetName = sheetName.Trim('\'').Replace("''", "'");
                    sheet = workbook.Find(sheetName);
                    if (sheet == null)
                        return null;
                    address = address.Substring(bang + 1);
                }

                if (!CellAddress.TryParseRange(address, out var r1, out var c1, out var r2, out var c2))
                    return null;
                ranges.Add(new Range(sheet, r1, c1, r2, c2));
            }

            return ranges.Count == 0 ? null : ranges.ToArray();
        }

        private static IEnumerable<string> SplitReferences(string reference)
        {
            var start = 0;
            var quoted = false;
            for (var i = 0; i < reference.Length; i++)
            {
                if (reference[i] == '\'')
                    quoted = !quoted;
                else if (reference[i] == ',' && !quoted)
                {
                    yield return reference.Substring(start, i - start);
                    start = i + 1;
                }
            }

            yield return reference.Substring(start);
        }

        // Page setup
        public bool FitToPages { get; set; }

        public int FitToPagesWide
        {
            get => Sheet.PageSetup.PagesWide;
            set => Sheet.PageSetup.PagesWide = value;
        }

        public int FitToPagesTall
        {
            get => Sheet.PageSetup.PagesTall;
            set => Sheet.PageSetup.PagesTall = value;
        }

        // Window settings
        public bool DisplayGridlines
        {
            get => Sheet.ShowGridLines;
            set => Sheet.ShowGridLines = value;
        }

        public bool DisplayHeadings
        {
            get => Sheet.ShowRowColHeaders;
            set => Sheet.ShowRowColHeaders = value;
        }

        public bool DisplayOutline
        {
            get => Sheet.ShowOutlineSymbols;
            set => Sheet.ShowOutlineSymbols = value;
        }

        public double Zoom
        {
            get => Sheet.SheetView.ZoomScale;
            set => Sheet.SheetView.ZoomScale = (int)Math.Round(value);
        }

        public int ScrollRow { get; set; }
        public int ScrollColumn { get; set; }
    }
}
