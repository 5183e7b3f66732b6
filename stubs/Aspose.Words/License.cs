// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words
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
