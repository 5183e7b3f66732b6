/*
 * Loads and saves the launcher's measurement settings in a file named by SettingsFileName inside
 * the assay data's settings folder. Both paths are fixed once at construction. Load always hands
 * back a settings object with a non-null Measurement array.
 */
using System.IO;
using NormeRex.Desktop.Nivo.Launcher.Models;
using NormeRex.PlugIns.Configuration;
using NormeRex.Data;

namespace NormeRex.Desktop.Nivo.Launcher.Configuration {
    public class FileNivoSettingsProvider : INivoSettingsProvider {
        public const string SettingsFileName = "nlt.config.xml";

        private readonly string _settingsFolderPath;
        private readonly string _settingsFilePath;

        public FileNivoSettingsProvider(IAssayData assayData) {
            _settingsFolderPath = assayData.SettingsFolderPath;
            _settingsFilePath = Path.Combine(_settingsFolderPath, SettingsFileName);
        }

        public NivoLauncher Load() {
            var settings = ModelSerializer.DeserializeFile<NivoLauncher>(_settingsFilePath) ??
                           new NivoLauncher();
            // Falls back to an empty array so callers can enumerate Measurement without a null
            // check, whether the file gave no entries or the object was freshly created.
            settings.Measurement = settings.Measurement ?? new NivoLauncherMeasurement[0];
            return settings;
        }

        public void Save(NivoLauncher settings) {
            // The folder is created first so the settings file can be written on the very first
            // save.
            if(!Directory.Exists(_settingsFolderPath))
                Directory.CreateDirectory(_settingsFolderPath);
            ModelSerializer.SerializeToFile(settings, _settingsFilePath, true);
        }
    }
}
