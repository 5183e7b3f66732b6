using System;
using System.IO;
using System.Text;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Configuration
{
    /// <summary>
    /// Every property reads the XML file again on each access and each setter rewrites it, so
    /// values are never cached and a change on disk is seen on the next read.
    /// </summary>
    public class FileExportWizardSettings : IExportWizardSettings
    {
        readonly IAssayData assayData;

        readonly ILog log;
        public FileExportWizardSettings(IAssayData assayData, ILog log)
        {
            if (assayData == null) throw new ArgumentNullException(nameof(assayData));

            this.assayData = assayData;
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        IAssayData AssayData => assayData;

        ILog Log => log;

        private string FileName => Path.Combine(AssayData.SettingsFolderPath, "ews.config.xml");

        /// <summary>
        /// Save failures are logged and swallowed, so a setter never throws and a failed write
        /// simply leaves the old file in place.
        /// </summary>
        void SaveSettings(ExportWizardSettings settings)
        {
            try { ModelSerializer.SerializeToFile(settings, FileName); }
            catch (Exception ex) { Log.Error("Unable to save the export wizard settings file.", ex); }
        }


        ExportWizardSettings LoadSettings()
        {
            // A null result is turned into an exception so that it takes the same logged path as a
            // read or parse failure.
            try { return ModelSerializer.DeserializeFile<ExportWizardSettings>(FileName, true) ?? throw new ArgumentNullException("exportWizardSettings"); }
            catch (Exception ex) { Log.Error("Unable to load the export wizard settings file.", ex); }

            // Any failed load yields a fresh default settings object, so callers always get a
            // non-null instance.
            return new ExportWizardSettings();
        }

        #region IExportWizardSettings Members

        /// <summary>
        /// Gets or sets a flag specifying whether to append a number to the file name or not. 
        /// </summary>
        public bool AppendNumberToFileName
        {
            get { return LoadSettings().AppendNumberToFilename; }
            set
            {
                // Load, change, save: the whole file is rewritten, so two setters racing can lose
                // one of the changes.
                var settings = LoadSettings();
                settings.AppendNumberToFilename = value;
                SaveSettings(settings);
            }
        }

        /// <summary>
        /// Gets the default encoding for the export file.
        /// </summary>
        public Encoding DefaultEncoding => ConvertToEncoding(LoadSettings().DefaultEncoding);

        /// <summary>
        /// Converts a string specifying an encoding name to an instance of <see cref="Encoding"/> type.
        /// </summary>
        /// <param name="encodingName">Encoding name.</param>
        /// <returns></returns>
        private Encoding ConvertToEncoding(string encodingName)
        {
            // A missing or empty encoding name gives null, not Encoding.Default, so callers must
            // handle null.
            if (string.IsNullOrEmpty(encodingName)) return null;

            try { return Encoding.GetEncoding(encodingName); }
            catch (Exception ex)
            {
                Log.Error("Invalid encoding string is specified in " + FileName + ".", ex);
                // An unknown encoding name is logged and falls back to Encoding.Default instead of
                // throwing.
                return Encoding.Default;
            }
        }

        /// <summary>
        /// Gets an array of custom exports.
        /// </summary>
        public ExportWizardSettingsExport[] CustomExports => LoadSettings().CustomExports;

        #endregion
    }
}
