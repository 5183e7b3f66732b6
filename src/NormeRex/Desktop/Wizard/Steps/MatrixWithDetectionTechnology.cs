/*
 * Pairs a matrix definition with its detection technology.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class MatrixWithDetectionTechnology
    {
        public Matrix Matrix { get; set; }
        public ProtocolWizardSettingsTechnology Technology { get; set; }
    }
}
