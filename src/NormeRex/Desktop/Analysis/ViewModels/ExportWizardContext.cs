/*
 * Holds the state an export wizard shares across its steps: the protocol's export configuration
 * files that exist on disk, the settings object, and the configuration picked last. Apply stores
 * that pick and derives a file name from its path, or invents a new name when there is no path.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Packages;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class ExportWizardContext
    {
        private readonly IExportWizardSettings _settings;
        private readonly IReadOnlyList<ExportConfiguration> _configs;

        private string _configName;
        private string _configPath;
        private ResultsExport _exportConfig;
        private bool _canReuseXslt;

        public ExportWizardContext(IAssayPackageContent packageContent, IExportWizardSettings settings)
        {
            // ToArray runs the lazy iterator once, so the file checks happen here and the list
            // stays fixed afterwards.
            _configs = GetCultureExportConfigurations(packageContent).ToArray();
            _settings = settings;
        }

        public IExportWizardSettings Settings => _settings;

        public IReadOnlyList<ExportConfiguration> Configurations => _configs;

        public ResultsExport Configuration
        {
            get => _exportConfig;
            private set => _exportConfig = value;
        }

        public string ConfigPath
        {
            get => _configPath;
            private set => _configPath = value;
        }

        public string ConfigName
        {
            get => _configName;
            private set => _configName = value;
        }

        public bool CanReuseXslt
        {
            get => _canReuseXslt;
            set => _canReuseXslt = value;
        }

        private static IEnumerable<ExportConfiguration> GetCultureExportConfigurations(IAssayPackageContent packageContent)
        {
            var protocol = packageContent.Protocol;
            var paths = protocol.ResultsExportConfigPaths;

            foreach (var path in paths)
            {
                // Listed paths whose file is missing are skipped without any error.
                if (File.Exists(path))
                    yield return new ExportConfiguration(path);
            }
        }

        public void Apply(ExportConfiguration config)
        {
            // A null config or null ExportSettings leaves Configuration null.
            Configuration = config?.ExportSettings?.CreateCopy();
            ConfigPath = config?.ConfigPath;
            // Must come after ConfigPath is set, because GetConfigName reads it.
            ConfigName = GetConfigName();
        }

        private string GetConfigName()
        {
            if (ConfigPath != null)
            {
                return Path.GetFileName(ConfigPath);
            }

            var names = Configurations
                ?.Where(c => !string.IsNullOrEmpty(c.ConfigPath))
                .Select(c => Path.GetFileName(c.ConfigPath))
                .ToArray() ?? new string[0];

            int index = 0;
            string name;
            // The loop tries ascending numbers until a name matches no known file name; for
            // example, with Export1 and Export2 taken it returns Export3.resultsexport.xml.
            // Matching is case-sensitive.
            do
            {
                index++;
                name = $"Export{index}.resultsexport.xml";
            } while (names.Contains(name));
            return name;
        }
    }
}
