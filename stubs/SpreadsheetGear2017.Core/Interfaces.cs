// Stand-in for SpreadsheetGear (not served): the contracts of the workbook engine that our code uses.
using System;
using System.Collections;
using System.Globalization;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear
{
    /// <summary>A set of workbooks sharing one lock (the engine is used under that lock).</summary>
    public interface IWorkbookSet : IDisposable
    {
        CultureInfo Culture { get; }
        IWorkbooks Workbooks { get; }
        void GetLock();
        void ReleaseLock();
    }

    public interface IWorkbooks : IEnumerable
    {
        int Count { get; }
        IWorkbook this[int index] { get; }
        IWorkbook Add();
        IWorkbook Open(string filename);
    }

    public interface IWorkbook
    {
        string Name { get; }
        string FullName { get; }
        IWorkbookSet WorkbookSet { get; }
        IWorksheets Worksheets { get; }
        ISheets Sheets { get; }
        IWorkbookWindowInfo WindowInfo { get; }
        ISheet ActiveSheet { get; }
        IWorksheet ActiveWorksheet { get; }
        void Save();
        void SaveAs(string filename, FileFormat fileFormat);
        void Close();
    }

    public interface ISheet
    {
        string Name { get; set; }
        int Index { get; }
        IWorkbook Workbook { get; }
        IWorkbookSet WorkbookSet { get; }
        void Select();
        IRange EvaluateRange(string reference);
        IRange[] EvaluateRanges(string reference);
    }

    public interface ISheets : IEnumerable
    {
        int Count { get; }
        ISheet this[int index] { get; }
        ISheet this[string name] { get; }
    }

    public interface IWorksheet : ISheet
    {
        IRange Cells { get; }
        IRange UsedRange { get; }
        IRange Range { get; }
        bool ProtectContents { get; set; }
        IPageSetup PageSetup { get; }
        IWorksheetWindowInfo WindowInfo { get; }
        IShapes Shapes { get; }
    }

    public interface IWorksheets : IEnumerable
    {
        int Count { get; }
        IWorksheet this[int index] { get; }
        IWorksheet this[string name] { get; }
        IWorksheet Add();
    }

    public interface IRange : IEnumerable
    {
        IRange this[int row, int column] { get; }
        IRange this[int row1, int column1, int row2, int column2] { get; }
        IRange this[string address] { get; }
        int Row { get; }
        int Column { get; }
        int RowCount { get; }
        int ColumnCount { get; }
        long CellCount { get; }
        object Value { get; set; }
        string Text { get; }
        string Formula { get; set; }
        string Address { get; }
        IWorksheet Worksheet { get; }
        IWorkbookSet WorkbookSet { get; }
        IRange Cells { get; }
        IRange Columns { get; }
        IInterior Interior { get; }
        IFont Font { get; }
        IBorders Borders { get; }
        double ColumnWidth { get; set; }
        double RowHeight { get; set; }
        double Width { get; }
        double Height { get; }
        double Left { get; }
        double Top { get; }
        void Activate();
        void Select();
        void ClearContents();
    }

    public interface IInterior
    {
        Color Color { get; set; }
    }

    public interface IFont
    {
        Color Color { get; set; }
        bool Bold { get; set; }
        string Name { get; set; }
        double Size { get; set; }
    }

    public interface IBorders
    {
        IBorder this[BordersIndex index] { get; }
    }

    public interface IBorder
    {
        LineStyle LineStyle { get; set; }
        BorderWeight Weight { get; set; }
        Color Color { get; set; }
    }

    public interface IPageSetup
    {
        bool FitToPages { get; set; }
        int FitToPagesWide { get; set; }
        int FitToPagesTall { get; set; }
    }

    /// <summary>Window settings of a workbook (the one window a view shows).</summary>
    public interface IWorkbookWindowInfo
    {
        bool DisplayWorkbookTabs { get; set; }
        bool DisplayHorizontalScrollBar { get; set; }
        bool DisplayVerticalScrollBar { get; set; }
        ISheet ActiveSheet { get; set; }
        IWorksheet ActiveWorksheet { get; }
        IRange ActiveCell { get; }
        IRange RangeSelection { get; }
    }

    public interface IWorksheetWindowInfo
    {
        bool DisplayGridlines { get; set; }
        bool DisplayHeadings { get; set; }
        bool DisplayOutline { get; set; }
        double Zoom { get; set; }
        int ScrollRow { get; set; }
        int ScrollColumn { get; set; }
    }

    public enum FileFormat
    {
        Excel8,
        OpenXMLWorkbook,
        OpenXMLWorkbookMacroEnabled,
        CSV,
        UnicodeText
    }

    public enum BordersIndex
    {
        DiagonalDown,
        DiagonalUp,
        EdgeBottom,
        EdgeLeft,
        EdgeRight,
        EdgeTop,
        InsideHorizontal,
        InsideVertical
    }

    public enum LineStyle
    {
        None,
        Continuous,
        Dash,
        DashDot,
        DashDotDot,
        Dot,
        Double,
        SlantDashDot
    }

    public enum BorderWeight
    {
        Hairline,
        Thin,
        Medium,
        Thick
    }
}

namespace SpreadsheetGear.Shapes
{
    using SpreadsheetGear.Charts;

    public interface IShape
    {
        string Name { get; set; }
        IRange TopLeftCell { get; }
        IRange BottomRightCell { get; }
        double Width { get; set; }
        double Height { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        bool Locked { get; set; }
        IChart Chart { get; }
        bool HasChart { get; }
    }

    public interface IShapes : IEnumerable
    {
        int Count { get; }
        IShape this[int index] { get; }
        IShape this[string name] { get; }
    }

    public interface IShapeRange : IEnumerable
    {
        int Count { get; }
        IShape this[int index] { get; }
    }
}

namespace SpreadsheetGear.Advanced.Cells
{
    /// <summary>The kind of a cell's value.</summary>
    public enum ValueType
    {
        Empty,
        Number,
        Text,
        Logical,
        Error
    }
}

namespace SpreadsheetGear.Charts
{
    /// <summary>A chart of a shape. ClosedXML keeps no charts, so no shape read here has one.</summary>
    public interface IChart
    {
        bool HasTitle { get; set; }
    }
}
