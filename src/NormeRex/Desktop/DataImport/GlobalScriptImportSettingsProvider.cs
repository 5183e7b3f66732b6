/*
 * Supplies the script event configuration for the global import script from the assay's folder
 * paths. The constructor requires both assay data and a creation-date source. The GetScriptConfig
 * override then builds a config only for local destinations, with a timestamped log file in the
 * scripts log folder.
 */
using NormeRex.Data.Import;
using NormeRex.Data.Roslyn;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Macro;
using NormeRex.Desktop.Security;
using System;
using System.IO;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Provides script settings for the global script.
    /// </summary>
    public class GlobalScriptImportSettingsProvider : ScriptImportSettingsProviderBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalScriptImportSettingsProvider"/> class.
        /// </summary>
        public GlobalScriptImportSettingsProvider(
            IAuthorizedOperations security,
            IAssayData assayData,
            IHasCreationDate hasCreationDate,
            ILog log
        )
            : base(security, log)
        {
            if (assayData == null) throw new ArgumentNullException(nameof(assayData));
            AssayData = assayData;
            HasCreationDate = hasCreationDate ?? throw new ArgumentNullException(nameof(hasCreationDate));
        }

        #endregion

        #region Properties

        private IAssayData AssayData { get; }

        private IHasCreationDate HasCreationDate { get; }

        #endregion

        #region Overrides

        protected override EventConfig GetScriptConfig(EventDestinationType type)
        {
            // Any destination type other than Local gets no script config.
            if (AssayData == null || type != EventDestinationType.Local) return null;

            // Uses the creation date, or the current time if none is set. The hh specifier is a
            // 12-hour clock, so 14:05:09 becomes 02_05_09; the underscores keep colons out of the
            // file name.
            string timestamp = string.Format("{0:yyyy-MM-dd hh_mm_ss}", HasCreationDate?.CreationDate ?? DateTime.Now);
            string logFilePath = Path.Combine(AssayData.ScriptsLogsFolderPath, $"npw-import-{timestamp}.script.log");
            return new EventConfig(type, logFilePath, AssayData.ScriptsFolderPath);
        }

        #endregion
    }
}
