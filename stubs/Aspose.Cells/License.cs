// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.IO;

namespace Aspose.Cells
{
    /// <summary>
    /// The vendor's licence setter. The stand-in has no licence to grant: setting one does nothing.
    /// </summary>
    public class License
    {
        public void SetLicense(string licenseName)
        {
        }

        public void SetLicense(Stream stream)
        {
        }
    }
}
