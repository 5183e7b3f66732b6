/*
 * Mutable layout record for one sheet during export: a cell cursor whose column is stored relative
 * to ColumnOffset, the extents reached so far, hidden-area counters, the last visible chart
 * object's position and size, and font and scaling defaults. Alongside it sit lists that later
 * steps read back: fit-to-page rows and columns kept free of duplicates, text placements, chart
 * locations, header cells to auto-fit and image indices. AddTextNode and AddChartLocation capture
 * the cursor at call time, so the cursor must be moved before they are called.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ReportExport
{
    internal class SheetLayoutState
    {
        /// <summary>
        /// Maps a row index to its height; a row may be present with a null height.
        /// </summary>
        public readonly Dictionary<int, double?> RowHeights = new Dictionary<int, double?>();
        public readonly ElementCollection Options = new ElementCollection();

        public SheetLayoutState() { }

        private string xmlFilePath;
        private int columnOffset;
        private int currentCellRow;
        /// <summary>
        /// Column relative to columnOffset; it is read and written only through CurrentColumn.
        /// </summary>
        private int columnNumber;
        private int maxCurrentCellRow;
        private int maxColumn;
        private int hiddenColumnsCount;
        private int currentCellRowHidden;
        private int maxCurrentCellRowHidden;
        private int chartBaseRow;
        private int lastVisibleObjectBaseRow;
        private int lastVisibleChartObjectBaseColumn;
        private int lastVisibleChartObjectWidth;
        private int lastVisibleChartObjectHeight;
        private FileSaveFormat fileSaveFormat;
        /// <summary>
        /// Both fit-to-page lists keep first-seen order and hold no duplicates; AddColumnIndex and
        /// AddRowIndex enforce this.
        /// </summary>
        private readonly List<int> fitToPageColumns = new List<int>();
        private readonly List<int> fitToPageRows = new List<int>();
        private readonly List<ReportCellPlacement> textNodes = new List<ReportCellPlacement>();
        private readonly List<Point> chartsLocation = new List<Point>();
        private readonly List<Point2D<int>> headerCellToAutoFit = new List<Point2D<int>>();
        private int lastElementStartRow;
        private int lastElementEndColumn;
        private int currentElementSetHeight;
        private bool renderThumbPlotsAsBitmap;
        private TargetType target;
        private readonly List<int> fitToPageImageIndices = new List<int>();
        private bool oneOfPreviousElementsIsFloatTable;
        private double pageWidth;
        private string defaultFontName;
        private double defaultFontSize;
        private int baseMaxColumn;
        private int rightGroupMaxColumn;
        private SheetPrintScaling scaling;

        internal List<ReportCellPlacement> TextNodes { get { return this.textNodes; } }
        internal List<Point> ChartsLocation { get { return this.chartsLocation; } }

        internal string XmlFilePath { get { return this.xmlFilePath; } set { this.xmlFilePath = value; } }
        public int ColumnOffset { get { return this.columnOffset; } set { this.columnOffset = value; } }
        public int CurrentCellRow { get { return this.currentCellRow; } set { this.currentCellRow = value; } }
        /// <summary>
        /// Stores the column minus the offset and adds the current offset back on read, so changing
        /// ColumnOffset moves the cursor: with offset 3, setting 5 stores 2; after ColumnOffset
        /// becomes 4, this reads 6.
        /// </summary>
        public int CurrentColumn { get { return this.columnNumber + this.ColumnOffset; } set { this.columnNumber = value - this.ColumnOffset; } }
        public int MaxCurrentCellRow { get { return this.maxCurrentCellRow; } set { this.maxCurrentCellRow = value; } }
        public int MaxColumn { get { return this.maxColumn; } set { this.maxColumn = value; } }
        public int HiddenColumnsCount { get { return this.hiddenColumnsCount; } set { this.hiddenColumnsCount = value; } }
        public int CurrentCellRowHidden { get { return this.currentCellRowHidden; } set { this.currentCellRowHidden = value; } }
        public int MaxCurrentCellRowHidden { get { return this.maxCurrentCellRowHidden; } set { this.maxCurrentCellRowHidden = value; } }
        public int ChartBaseRow { get { return this.chartBaseRow; } set { this.chartBaseRow = value; } }
        public int LastVisibleObjectBaseRow { get { return this.lastVisibleObjectBaseRow; } set { this.lastVisibleObjectBaseRow = value; } }
        public int LastVisibleChartObjectBaseColumn { get { return this.lastVisibleChartObjectBaseColumn; } set { this.lastVisibleChartObjectBaseColumn = value; } }
        public int LastVisibleChartObjectWidth { get { return this.lastVisibleChartObjectWidth; } set { this.lastVisibleChartObjectWidth = value; } }
        public int LastVisibleChartObjectHeight { get { return this.lastVisibleChartObjectHeight; } set { this.lastVisibleChartObjectHeight = value; } }
        public FileSaveFormat FileSaveFormat { get { return this.fileSaveFormat; } set { this.fileSaveFormat = value; } }
        public int LastElementStartRow {get{ return this.lastElementStartRow; } set { this.lastElementStartRow = value; }}
        public int LastElementEndColumn{ get { return this.lastElementEndColumn; } set { this.lastElementEndColumn = value; }}
        public int CurrentElementSetHeight{get{ return this.currentElementSetHeight; }set { this.currentElementSetHeight = value;}}
        /// <summary>
        /// Returns a fresh copy on each read; editing the array leaves the recorded indices
        /// unchanged.
        /// </summary>
        public int[] ColumnIndices { get { return this.fitToPageColumns.ToArray(); } }
        public int[] RowIndices { get { return this.fitToPageRows.ToArray(); } }
        /// <summary>
        /// Builds a new array on each call, with X as StartColumn and Y as StartRow.
        /// </summary>
        public Point[] TextNodePoints {  get { return this.TextNodes.Select(o => new Point(o.StartColumn, o.StartRow)).ToArray(); } }

        /// <summary>
        /// Linear search, so each add costs O(n) in the number of recorded columns; a repeated
        /// column is ignored.
        /// </summary>
        public void AddColumnIndex(int column) {
            if (this.fitToPageColumns.IndexOf(column) != -1) {
                return;
            }

            this.fitToPageColumns.Add(column);
        }
        public void AddRowIndex(int row) {
            if (this.fitToPageRows.IndexOf(row) != -1) {
                return;
            }

            this.fitToPageRows.Add(row);
        }
        /// <summary>
        /// Records the item at the cursor's position as it is at this moment.
        /// </summary>
        internal void AddTextNode(ReportText item) {
            TextNodes.Add(new ReportCellPlacement(item, CurrentColumn, CurrentCellRow));
        }
        /// <summary>
        /// X holds ChartBaseRow and Y the current column, the reverse of the column-then-row order
        /// used by TextNodePoints.
        /// </summary>
        internal void AddChartLocation() {
            ChartsLocation.Add(new Point(ChartBaseRow, CurrentColumn));
        }
        public bool RenderThumbPlotsAsBitmap { get { return this.renderThumbPlotsAsBitmap; } set { this.renderThumbPlotsAsBitmap = value; } }
        public TargetType Target { get { return this.target; } set { this.target = value; } }
        /// <summary>
        /// Returns the live list; callers add to it directly.
        /// </summary>
        public List<Point2D<int>> HeaderCellToAutoFit { get { return this.headerCellToAutoFit; } }
        public bool OneOfPreviousElementsIsFloatTable { get { return this.oneOfPreviousElementsIsFloatTable; } set { this.oneOfPreviousElementsIsFloatTable = value; } }
        public List<int> FitToPageImageIndices { get { return this.fitToPageImageIndices; } }
        public double PageWidth { get { return this.pageWidth; } set { this.pageWidth = value; } }
        public string DefaultFontName { get { return this.defaultFontName; } set { this.defaultFontName = value; } }
        public double DefaultFontSize { get { return this.defaultFontSize; } set { this.defaultFontSize = value; } }
        public int BaseMaxColumn { get { return this.baseMaxColumn; } set { this.baseMaxColumn = value; } }
        public int RightGroupMaxColumn { get { return this.rightGroupMaxColumn; } set { this.rightGroupMaxColumn = value; } }
        /// <summary>
        /// Prefers the sheet's font name; the argument is returned only when that name is null or
        /// empty.
        /// </summary>
        public string GetFontNameOrDefault(string defaultFontName) {
            if (!string.IsNullOrEmpty(this.DefaultFontName)) {
                return this.DefaultFontName;
            }

            return defaultFontName;
        }
        /// <summary>
        /// Marks a row for fit-to-page when the sheet font is anything but 10-point Tahoma,
        /// compared exactly; a null name counts as different. Example: size 10, name Arial,
        /// CurrentCellRow 7 and offset 2 add row 9, and only once.
        /// </summary>
        internal void RecordCustomFontRow(int currentExtraRowOffset = 0) {
            if (DefaultFontSize != 10d || DefaultFontName != "Tahoma") {
                AddRowIndex(this.CurrentCellRow + currentExtraRowOffset);
            }
        }
        public SheetPrintScaling Scaling { get { return this.scaling; } set { this.scaling = value; } }
    }
}
