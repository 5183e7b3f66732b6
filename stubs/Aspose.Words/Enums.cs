// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words
{
    /// <summary>
    /// Output formats, named as our FileSaveFormat names the word-processing ones (a format is
    /// routed to this engine by name). Docx, Docm, Dotx, Dotm, FlatOpc, Text, Html and Pdf are
    /// written; the others throw NotSupportedException on save.
    /// </summary>
    public enum SaveFormat
    {
        Doc, Dot, Docx, Docm, Dotx, Dotm, FlatOpc, FlatOpcMacroEnabled, FlatOpcTemplate, FlatOpcTemplateMacroEnabled,
        Rtf, WordML, Pdf, Xps, XamlFixed, Swf, Svg, Html, HtmlFixed, OpenXps, Ps, Mhtml, Epub, Odt, Ott, Text,
        XamlFlow, XamlFlowPack, Tiff, Png, Bmp, Emf, Jpeg,
    }

    public enum NodeType
    {
        Document, Section, Body, HeaderFooter, Table, Row, Cell, Paragraph, Run, Comment, Shape, GroupShape,
        FieldStart, FieldSeparator, FieldEnd, EditableRangeStart, EditableRangeEnd, OfficeMath,
    }

    public enum ParagraphAlignment { Left, Center, Right }

    public enum BreakType { LineBreak, PageBreak, SectionBreakNewPage }

    public enum HeaderFooterType { HeaderPrimary, FooterPrimary }

    public enum Orientation { Portrait, Landscape }

    public enum StyleIdentifier { Normal, Hyperlink }

    public enum Underline { None, Single }

    public enum LineStyle { None, Single, Thick, Dot }

    public enum BorderType { Left, Right, Top, Bottom }

    public enum ImportFormatMode { KeepSourceFormatting }

    public enum ProtectionType { NoProtection, ReadOnly }

    public enum HeightRule { Auto, AtLeast, Exactly }

    public enum TextOrientation { Horizontal, Downward }
}
