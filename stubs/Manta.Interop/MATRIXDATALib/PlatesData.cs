// Stand-in for the COM class MATRIXDATALib.PlatesData of the legacy instrument software (no COM here): a plain
// holder of the plates that an import script or a results file hands over.
namespace MATRIXDATALib
{
    /// <summary>
    /// The plates of one set of readings: an enumerable of the plates' matrix collections
    /// (MATRIXDATALib.IMatrixDataCollection, one a plate, in plate order).
    /// </summary>
    public class PlatesData
    {
        public object Plates { get; set; }

        /// <summary>
        /// The template (TEMPLATESLib.Template) the plates were read with (used by the Manta2 automation).
        /// </summary>
        public object Template { get; set; }

        /// <summary>
        /// Points the plates at another template.
        /// </summary>
        public void UpdateTemplate(object pTemplate)
        {
            Template = pTemplate;
        }
    }
}
