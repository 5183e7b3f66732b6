using NormeRex.QualityControl;

namespace NormeRex.Desktop.QualityControl.Wizard
{
    public partial class QualityControlWizardContext
    {
        /// <summary>
        /// Settings opened from the analysis with no file of their own are the protocol's QC settings (its temporary
        /// path).
        /// </summary>
        private QualityControlWizardContext(Data.Xml.QualityControl settings, IQualityMeasurement currentMeasurement, string qcFilePath, bool isOpenedFromMAA)
        {
            _settings = settings;
            _currentMeasurement = currentMeasurement;
            _isOpenedFromMAA = isOpenedFromMAA;
            _isQcTempPath = isOpenedFromMAA && qcFilePath == null;
            QCFilePath = qcFilePath;
        }
    }
}
