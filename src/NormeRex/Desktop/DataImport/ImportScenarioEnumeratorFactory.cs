/*
 * Chooses the import scenario enumerator for one import from four inputs: whether the method
 * provider is empty, the data type, a licence feature and the caller's flags. The constructor
 * stores six dependencies and rejects any null. Create reads them on each call. Only the
 * script-event branch uses the settings provider, message box manager and main window, together
 * with suppressDialogs.
 */
using System;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Desktop;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.PlugIns.Logging;
using ImportSupport;

namespace NormeRex.Desktop.DataImport
{
    public class ImportScenarioEnumeratorFactory : IImportScenarioEnumeratorFactory
    {
        public ImportScenarioEnumeratorFactory(IImportMethodProvider provider, ILicenseFeatures licenseFeatures, IScriptImportSettingsProvider scriptImportSettingsProvider,
            IMainWindow mainWindow, IMessageBoxManager messageBoxManager, ILog log)
        {
            // Each dependency is required. A null argument throws ArgumentNullException naming
            // that parameter, so no half-built factory can exist.
            Provider = provider ?? throw new ArgumentNullException(nameof(provider));
            LicenseFeatures = licenseFeatures ?? throw new ArgumentNullException(nameof(licenseFeatures));
            ScriptImportSettingsProvider = scriptImportSettingsProvider ?? throw new ArgumentNullException(nameof(scriptImportSettingsProvider));
            MainWindow = mainWindow ?? throw new ArgumentNullException(nameof(mainWindow));
            MessageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));
            Log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IImportMethodProvider Provider { get; }
        private ILicenseFeatures LicenseFeatures { get; }
        /// <summary>
        /// This is evaluated on every access, so the licence is checked when Create runs rather
        /// than at construction.
        /// </summary>
        private bool CanImportScripts => LicenseFeatures.HasFeature(Features.NivoGxP);
        private IMessageBoxManager MessageBoxManager { get; }
        private IMainWindow MainWindow { get; }
        private ILog Log { get; }

        private IScriptImportSettingsProvider ScriptImportSettingsProvider { get; }

        /// <summary>
        /// Order of checks decides the result: an empty provider wins over everything, then
        /// non-measurement data, then the licence, then skipScriptImport. Only measurement data without the
        /// Nivo GxP licence and without skipScriptImport gets the two-stage sequence.
        /// </summary>
        public IImportScenarioEnumerator Create(ImportConfiguration configuration, DataType dataType, bool skipScriptImport = false, bool suppressDialogs = false)
        {
            if (Provider.IsEmpty)
            {
                return new EmptyScenarioEnumerator();
            }

            if (dataType != DataType.Measurements)
            {
                // Non-measurement data ignores both skipScriptImport and suppressDialogs.
                return new ImportScenarioEnumerator(Provider, Log, configuration);
            }

            // When the licence has the script import feature, skipScriptImport and suppressDialogs
            // are ignored for measurement data.
            if (CanImportScripts)
            {
                return new NivoXlsxImportScenarioEnumerator(Provider, Log, configuration);
            }

            if (skipScriptImport)
            {
                return new ImportScenarioEnumerator(Provider, Log, configuration);
            }

            // Both enumerators receive the same configuration, and a fresh pair is built on every
            // call.
            var untrustedScriptEnumerator = CreateUntrustedScriptImportScenarioEnumerator(configuration, suppressDialogs);
            var noScriptEnumerator = new ImportScenarioEnumerator(Provider, Log, configuration);
            // The script-event enumerator comes first in the array and the plain enumerator
            // second.
            return new CompositeScenarioEnumerator(new IImportScenarioEnumerator[] { untrustedScriptEnumerator, noScriptEnumerator });
        }

        /// <summary>
        /// suppressDialogs is passed through unchanged, along with the dialog and window
        /// dependencies the event enumerator needs to prompt the user.
        /// </summary>
        private EventImportScenarioEnumerator CreateUntrustedScriptImportScenarioEnumerator(ImportConfiguration configuration, bool suppressDialogs)
        {
            return new EventImportScenarioEnumerator(Provider, ScriptImportSettingsProvider, MessageBoxManager, MainWindow, Log, configuration, suppressDialogs);
        }
    }
}
