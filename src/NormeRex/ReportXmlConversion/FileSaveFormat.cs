namespace NormeRex.ReportXmlConversion
{
    /// <summary>
    /// Defines the supported conversion formats.
    /// </summary>
    public enum FileSaveFormat
    {
        /// <summary>
        /// Autodetect the output format from output file name extension. Invalid for XML data.
        /// </summary>
        Auto,

        /// <summary>
        /// Comma-separated file.
        /// </summary>
        CSV,

        /// <summary>
        /// Excel 97-2003 Workbook format (.xls).
        /// </summary>
        Excel97To2003,

        /// <summary>
        /// Excel file format for version 2007 or above.
        /// </summary>
        Xlsx,

        /// <summary>
        /// Excel macro-enabled workbook file format.
        /// </summary>
        Xlsm,

        /// <summary>
        /// Excel Template file format for version 2007 or above.
        /// </summary>
        Xltx,

        /// <summary>
        /// Excel Macro-Enabled Template file format for version 2007 or above.
        /// </summary>
        Xltm,

        /// <summary>
        /// The tab-delimited text file.
        /// </summary>
        TabDelimited,

        /// <summary>
        /// Hypertext Markup Language.
        /// </summary>
        Html,

        /// <summary>
        /// Portable Document Format.
        /// </summary>
        Pdf,
        /// <summary>
        /// Members take implicit values from their position, so inserting or reordering shifts
        /// every later number; append new formats at the end if values are stored. OpenDocument
        /// Spreadsheet.
        /// </summary>
        ODS,
        /// <summary>
        /// Excel 2003 XML spreadsheet format.
        /// </summary>
        SpreadsheetML,

        /// <summary>
        /// Microsoft Excel Binary File Format.
        /// </summary>
        Xlsb,
        /// <summary>
        /// Separate member from Xps further down; the two compare unequal, so handle both where XPS
        /// output is checked.
        /// </summary>
        XPS,
        /// <summary>
        /// Separate member from Tiff further down; the two compare unequal.
        /// </summary>
        TIFF,

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// HTML output with shapes rendered as text.
        /// </summary>
        Html_ShapesAsText,
        /// <summary>
        /// Microsoft Word 97-2003 document.
        /// </summary>
        Doc,
        /// <summary>
        /// Microsoft Word 97-2003 template.
        /// </summary>
        Dot,

        /// <summary>
        /// Microsoft Word DOCX.
        /// </summary>
        Docx,

        /// <summary>
        /// Microsoft Word DOCM.
        /// </summary>
        Docm,

        /// <summary>
        /// Microsoft Word DOTX.
        /// </summary>
        Dotx,

        /// <summary>
        /// Microsoft Word DOTM.
        /// </summary>
        Dotm,
        /// <summary>
        /// Word document stored as a single flat XML package.
        /// </summary>
        FlatOpc,
        FlatOpcMacroEnabled,
        FlatOpcTemplate,
        FlatOpcTemplateMacroEnabled,

        /// <summary>
        ///  Rich Text Format.
        /// </summary>
        Rtf,
        /// <summary>
        /// Word 2003 XML format.
        /// </summary>
        WordML,

        /// <summary>
        /// XML Paper Specification format.
        /// </summary>
        Xps,
        /// <summary>
        /// Fixed-layout XAML.
        /// </summary>
        XamlFixed,

        /// <summary>
        /// Adobe Flash format.
        /// </summary>
        Swf,

        /// <summary>
        /// Scalable Vector Graphic format.
        /// </summary>
        Svg,
        /// <summary>
        /// Fixed-layout HTML.
        /// </summary>
        HtmlFixed,
        /// <summary>
        /// OpenXPS, a separate member from both XPS and Xps.
        /// </summary>
        OpenXps,

        /// <summary>
        /// PostScript file.
        /// </summary>
        Ps,

        /// <summary>
        /// MIME Encapsulation of Aggregate HTML Documents (MHTML) web page. Office 2007 or higher.
        /// </summary>
        Mhtml,
        /// <summary>
        /// EPUB electronic book.
        /// </summary>
        Epub,
        /// <summary>
        /// OpenDocument Text.
        /// </summary>
        Odt,
        /// <summary>
        /// OpenDocument Text template.
        /// </summary>
        Ott,
        /// <summary>
        /// Plain text.
        /// </summary>
        Text,
        XamlFlow,
        XamlFlowPack,
        /// <summary>
        /// Compare with TIFF above; either may appear in the same switch.
        /// </summary>
        Tiff,

        /// <summary>
        /// Portable Network Graphics.
        /// </summary>
        Png,

        /// <summary>
        /// BitMap Graphics Format.
        /// </summary>
        Bmp,

        /// <summary>
        /// Enhanced Compound Metafile Format
        /// </summary>
        Emf,

        /// <summary>
        /// Joint Photographic Experts Group.
        /// </summary>
        Jpeg,

        /// <summary>
        /// Microsoft PowerPoint Slide Show.  
        /// </summary>
        Pps,

        /// <summary>
        /// Microsoft PowerPoint Presentation.
        /// </summary>
        Ppt,

        /// <summary>
        /// PresentML.
        /// </summary>
        Pptx,

        /// <summary>
        /// PML Slide Show. 
        /// </summary>
        Ppsx,
        /// <summary>
        /// OpenDocument Presentation.
        /// </summary>
        Odp,

        /// <summary>
        /// Macro-Enabled Microsoft PowerPoint File.
        /// </summary>
        Pptm,

        /// <summary>
        /// Macro-Enabled Microsoft PowerPoint Slide Show.
        /// </summary>
        Ppsm,

        /// <summary>
        /// PML Template.
        /// </summary>
        Potx,

        /// <summary>
        /// Macro-Enabled Microsoft PowerPoint Template File.
        /// </summary>
        Potm,

        /// <summary>
        /// Portable Document Format. with notes.
        /// </summary>
        PdfNotes,
        /// <summary>
        /// TIFF image with slide notes, matching PdfNotes.
        /// </summary>
        TiffNotes,
        /// <summary>
        /// HTML emitted as a full page, as opposed to HTMLBody.
        /// </summary>
        HTMLPage,
        HTMLBody
    }
}
