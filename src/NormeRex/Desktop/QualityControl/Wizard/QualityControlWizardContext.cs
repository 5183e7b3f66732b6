/*
 * Holds the shared state of one wizard session: the QC settings being edited, the optional current
 * measurement, and flags fixed when the context is created. The path, saved and report properties
 * stay writable so the steps can set them, and RunWizard copies them into the result. Three
 * factory methods choose the combination of settings, measurement, file path and flag.
 */
using NormeRex.Data;
using NormeRex.QualityControl;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.QualityControl.Wizard
{
    public partial class QualityControlWizardContext
    {
        private readonly bool _isQcTempPath;
        private readonly IQualityMeasurement _currentMeasurement;
        private readonly bool _isOpenedFromMAA;

        private Data.Xml.QualityControl _settings;

        public bool IsQCTempPath => _isQcTempPath;

        public IQualityMeasurement CurrentMeasurement => _currentMeasurement;

        public bool IsOpenedFromMAA => _isOpenedFromMAA;

        public Data.Xml.QualityControl Settings
        {
            get { return _settings; }
            // Kept private so that outside this class the settings object can be replaced only by
            // parsing XML through ParseSettings.
            private set { _settings = value; }
        }

        public bool IsSaved { get; set; }

        public string QCFilePath { get; set; }

        public bool IsExpressionSupported { get; set; }

        public bool AddQCContentToReport { get; set; }

        public static QualityControlWizardContext CreateNew(Data.Xml.QualityControl settings, IQualityMeasurement currentMeasurement = null)
        {
            return new QualityControlWizardContext(settings, currentMeasurement, null, false);
        }

        /// <summary>
        /// Differs from CreateNew only in the last boolean argument; neither one carries a file
        /// path.
        /// </summary>
        public static QualityControlWizardContext CreateExistingInternal(Data.Xml.QualityControl settings, IQualityMeasurement currentMeasurement)
        {
            return new QualityControlWizardContext(settings, currentMeasurement, null, true);
        }

        /// <summary>
        /// The only factory that records a file path, used when the QC was loaded from disk.
        /// </summary>
        public static QualityControlWizardContext CreateExistingExternal(Data.Xml.QualityControl settings, string qcFilePath, IQualityMeasurement currentMeasurement)
        {
            return new QualityControlWizardContext(settings, currentMeasurement, qcFilePath, false);
        }

        /// <summary>
        /// Replaces the whole settings object rather than merging into the current one.
        /// </summary>
        public void ParseSettings(string xml)
        {
            Settings = ModelSerializer.DeserializeString<Data.Xml.QualityControl>(xml);
        }
    }
}
