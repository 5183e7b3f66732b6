/*
 * Reads and writes the desktop's XML settings files kept in the assay data's settings folder and
 * exposes their values with built-in fallbacks. Every settings property reloads its file through
 * the protected file operations on each read, so nothing is cached and a later read sees changes
 * on disk. A missing or unreadable file yields null instead of an exception, and the derived
 * numeric and text properties then fall back to the constants declared here. Save writes the
 * protocol wizard settings to the same pws.config.xml file that loading reads back.
 */
using System;
using System.Globalization;
using System.IO;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Data.Xml.ScriptEditorConfiguration;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Configuration
{
    public class CommonSettings : ICommonSettings
    {
        /// <summary>
        /// Fallbacks used when a settings file, or the value inside it, is absent.
        /// </summary>
        const int DefaultImportFileSizeLimitMB = 15;
        const double DefaultFirstConcentration = 0.125;
        const double DefaultMultiplier = 1;
        private readonly IProtectedFileOperations fileOperations;
        private readonly IAssayData adminData;
        private readonly ILog log;


        public CommonSettings(IProtectedFileOperations fileOperations, IAssayData assayData, ILog log)
        {
            this.fileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
            this.adminData = assayData ?? throw new ArgumentNullException(nameof(assayData));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }


        private IProtectedFileOperations FileOperations { get { return fileOperations; } }
        private IAssayData AdminData { get { return adminData; } }
        private ILog Log { get { return log; } }


        /// <summary>
        /// Produces a two-value list text built from the first concentration and that value
        /// multiplied by the factor.
        /// </summary>
        public string DefaultConcentrations
        {
            get
            {
                // This reloads pws.config.xml from disk, so each read of this property does file
                // work.
                var settings = ProtocolWizardSettings;
                var firstConcentration = settings?.CalibratorDefault;
                // With no settings, the values are 0.125 and 0.125 × 2 = 0.25, formatted with the
                // invariant culture.
                return GetDefaultCalibratorsValuesText(firstConcentration);
            }
        }

        public double DefaultStartConcentration
        {
            get
            {
                var settings = ProtocolWizardSettings;
                
                var settingsCalibratorDefault = settings?.CalibratorDefault;
                var settingsValue = settingsCalibratorDefault?.First;
                // A missing file, missing CalibratorDefault element or missing First value each
                // end in 0.125.
                return settingsValue ?? DefaultFirstConcentration;
            }
        }

        public double DefaultFactor
        {
            get
            {
                var settings = ProtocolWizardSettings;
                var settingsCalibratorDefault = settings?.CalibratorDefault;
                var settingsValue = settingsCalibratorDefault?.Multiplier;
                // Unlike the concentrations text, which multiplies by 2 when no multiplier is set,
                // this returns 1.
                return settingsValue ?? DefaultMultiplier;
            }
        }

        public double ImportFileSizeLimitMB
        {
            get
            {
                var settings = ImportConfig;
                // With no import.config.xml, or no limit in it, the limit is 15 MB.
                return settings?.FileSizeLimitMB ?? DefaultImportFileSizeLimitMB;
            }
        }

        public ScriptEditorConfiguration ScriptEditorConfiguration { get { return LoadScriptEditorConfig(); } }

        public ProtocolWizardSettings ProtocolWizardSettings { get { return LoadProtocolWizardSettings(); } }

        public ImportConfig ImportConfig { get { return LoadImportSettings(); } }
        public BestFitSearch BestFitSearch { get { return LoadBestFitSearchSettings(); } }

        /// <summary>
        /// With suppressErrors set, a failed write is only logged and the caller continues without
        /// knowing it failed.
        /// </summary>
        public void Save(ProtocolWizardSettings settings, bool suppressErrors = false)
        {
            // Starts as empty so the catch block can log even when building the path itself
            // throws.
            var settingsXmlFile = String.Empty;
            try
            {
                settingsXmlFile = Path.Combine(AdminData.SettingsFolderPath, "pws.config.xml");
                FileOperations.Serialize(settingsXmlFile, settings);
            }
            catch (Exception ex)
            {
                Log.Error("Unable to save the protocol wizard settings file to " + settingsXmlFile + ".", ex);
                if (!suppressErrors)
                    throw new IOException("Unable to save the protocol wizard settings file.", ex);
            }
        }

        private static string GetDefaultCalibratorsValuesText(ProtocolWizardSettingsCalibratorDefault item)
        {
            var firstConcentration = item?.First ?? DefaultFirstConcentration;
            // The multiplier default here is 2, not DefaultMultiplier.
            var factor = item?.Multiplier ?? 2;

            return CsvFormatter.ConvertToCsv(new[] {firstConcentration, firstConcentration*factor},
                CultureInfo.InvariantCulture);
        }

        private ProtocolWizardSettings LoadProtocolWizardSettings()
        {
            return LoadModelFromXmlFile<ProtocolWizardSettings>(Path.Combine(AdminData.SettingsFolderPath,
                "pws.config.xml"));
        }

        private ImportConfig LoadImportSettings()
        {
            return LoadModelFromXmlFile<ImportConfig>(Path.Combine(AdminData.SettingsFolderPath, "import.config.xml"));
        }

        private ScriptEditorConfiguration LoadScriptEditorConfig()
        {
            return LoadModelFromXmlFile<ScriptEditorConfiguration>(Path.Combine(AdminData.SettingsFolderPath,
                "ScriptEditor.config.xml"));
        }

        private BestFitSearch LoadBestFitSearchSettings()
        {
            return LoadModelFromXmlFile<BestFitSearch>(Path.Combine(AdminData.SettingsFolderPath, "bfs.config.xml"));
        }

        private T LoadModelFromXmlFile<T>(string xmlFilePath) where T : class
        {
            // The existence check also goes through FileOperations, and a missing file returns
            // null without logging.
            if (!FileOperations.Execute((string path) => File.Exists(path), xmlFilePath))
                return null;

            try
            {
                // The deserialized model is returned as is, with no validation of its values.
                return FileOperations.Execute<bool, T>(ModelSerializer.DeserializeFile<T>, xmlFilePath, true);
            }
            catch (Exception ex)
            {
                // Only the file name, not the full path, goes into the log, and the error is
                // swallowed so callers see null just as for a missing file.
                Log.Error("Unable to read file " + Path.GetFileName(xmlFilePath) + ".", ex);
                return null;
            }
        }
    }
}
