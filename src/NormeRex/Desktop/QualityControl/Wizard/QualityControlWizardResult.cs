/*
 * Carries the wizard's outcome back to callers as read-only values. A failed result has only
 * defaults, and a successful one holds the path, report flag, settings and saved flag taken from
 * the context when the dialog closed.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.QualityControl.Wizard
{
    public class QualityControlWizardResult
    {
        private readonly bool _isSuccess;
        private readonly bool _isSaved;
        private readonly string _qcFilePath;
        private readonly bool _addQcToReport;
        private readonly Data.Xml.QualityControl _settings;

        /// <summary>
        /// Private, so results can only be made through CreateFailed and CreateSuccess.
        /// </summary>
        private QualityControlWizardResult (bool wizardSuccess, string qcFilePath, bool addQcToReport, Data.Xml.QualityControl settings, bool isSaved)
        {
            _isSuccess = wizardSuccess;
            _qcFilePath = qcFilePath;
            _addQcToReport = addQcToReport;
            _settings = settings;
            _isSaved = isSaved;
        }

        public bool IsSuccess => _isSuccess;

        public bool IsSaved => _isSaved;

        public string QcFilePath => _qcFilePath;

        public bool AddQcToReport => _addQcToReport;

        public Data.Xml.QualityControl Settings => _settings;

        public static QualityControlWizardResult CreateFailed()
        {
            // Path and settings are null and both flags are false, so check IsSuccess before
            // reading Settings or QcFilePath.
            return new QualityControlWizardResult(false, null, false, null, false);
        }

        public static QualityControlWizardResult CreateSuccess(string qcFilePath,
                                                               bool addQcToReport,
                                                               Data.Xml.QualityControl settings,
                                                               bool isSaved)
        {
            // IsSuccess is always true here, while IsSaved is reported separately because a
            // successful run need not have saved the file.
            return new QualityControlWizardResult(true, qcFilePath, addQcToReport, settings, isSaved);
        }
    }
}
