/*
 * Holds one export settings object together with the file path it came from, if any. The path
 * constructor deserializes the settings from that file, while the settings-only constructor leaves
 * the path null.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class ExportConfiguration
    {
        private readonly string _configPath;
        private readonly ResultsExport _exportSettings;

        public ExportConfiguration(ResultsExport exportSettings) : this(null, exportSettings) { }

        public ExportConfiguration(string configPath)
            : this(configPath, ModelSerializer.DeserializeFile<ResultsExport>(configPath,true)) { }

        private ExportConfiguration(string configPath, ResultsExport exportSettings)
        {
            _configPath = configPath;
            _exportSettings = exportSettings;
        }

        public string ConfigPath
        {
            get { return _configPath; }
        }

        public ResultsExport ExportSettings
        {
            get { return _exportSettings; }
        }
    }
}
