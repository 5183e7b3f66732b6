// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Slides
{
    /// <summary>
    /// The vendor's licence setter. The stand-in has no licence to grant: setting one does nothing.
    /// </summary>
    public class License
    {
        public void SetLicense(string licenseName)
        {
        }
    }
}
