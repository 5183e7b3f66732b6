// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
namespace Aspose.Cells
{
    /// <summary>Text alignment of a cell (horizontal values and vertical values share the type).</summary>
    public enum TextAlignmentType
    {
        General,
        Bottom,
        Center,
        Justify,
        Left,
        Right,
        Top,
    }

    /// <summary>Fill pattern of a cell.</summary>
    public enum BackgroundType
    {
        None,
        Solid,
    }

    /// <summary>Line style of a cell border.</summary>
    public enum CellBorderType
    {
        None,
        Dotted,
        Medium,
        MediumDashed,
        Thick,
        Thin,
    }

    /// <summary>Side of a cell border.</summary>
    [System.Flags]
    public enum BorderType
    {
        LeftBorder = 1,
        RightBorder = 2,
        TopBorder = 4,
        BottomBorder = 8,
        DiagonalDown = 16,
        DiagonalUp = 32,
    }

    public enum FontUnderlineType
    {
        None,
        Single,
    }

    /// <summary>Kind of value a cell holds.</summary>
    public enum CellValueType
    {
        IsBool,
        IsDateTime,
        IsError,
        IsNull,
        IsNumeric,
        IsString,
    }

    /// <summary>
    /// File format to save in. The names match the report settings' FileSaveFormat names, which
    /// the callers parse into this type.
    /// </summary>
    public enum SaveFormat
    {
        Auto,
        CSV,
        Excel97To2003,
        Xlsx,
        Xlsm,
        Xltx,
        Xltm,
        TabDelimited,
        Html,
        Pdf,
        ODS,
        SpreadsheetML,
    }

    /// <summary>What a sheet protection locks.</summary>
    public enum ProtectionType
    {
        None,
        All,
        Contents,
        Objects,
        Scenarios,
    }

    public enum PaperSizeType
    {
        PaperLetter = 1,
        PaperTabloid = 3,
        PaperLegal = 5,
        PaperStatement = 6,
        PaperExecutive = 7,
        PaperA3 = 8,
        PaperA4 = 9,
        PaperA5 = 11,
        PaperB4 = 12,
        PaperB5 = 13,
        PaperA2 = 66,
        PaperA6 = 70,
    }

    public enum PageOrientationType
    {
        Landscape,
        Portrait,
    }

    public enum BuiltinStyleType
    {
        Normal,
    }

    public enum AutoFitWrappedTextType
    {
        Default,
        Paragraph,
    }

    public enum AutoFitMergedCellsType
    {
        None,
        EachLine,
    }

    public enum HtmlHiddenColDisplayType
    {
        Hidden,
        Remove,
    }
}
