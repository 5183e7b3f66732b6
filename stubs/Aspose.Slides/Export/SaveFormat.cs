// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Slides.Export
{
    /// <summary>
    /// Output formats, named as our FileSaveFormat names the presentation ones (a format is routed
    /// to this engine by name). The .pptx family and Pdf are written; the others throw
    /// NotSupportedException on save.
    /// </summary>
    public enum SaveFormat
    {
        Ppt,
        Pdf,
        Xps,
        Pptx,
        Ppsx,
        Tiff,
        Odp,
        Pptm,
        Ppsm,
        Potx,
        Potm,
        Html,
        Pps,
        PdfNotes,
        TiffNotes,
    }
}
