// Stand-in for Patagames' PDF library start (Patagames.Pdf, not served; kept beside the viewer's stand-in, same vendor): the programs call it with their key before any PDF is shown.
namespace Patagames.Pdf.Net
{
    public static class PdfCommon
    {
        /// <summary>The stand-in viewer loads no PDF engine and checks no key: nothing to initialize.</summary>
        public static void Initialize(string licenseKey = null, string specificPath = null)
        {
        }
    }
}
