/*
 * Presents one import script for selection: either a real script built from ImportScriptData, or
 * the fallback entry meaning no import method. The data-based constructor derives a display name
 * and a type label. GetImportConfiguration turns the stored import method and path into an
 * ImportConfiguration for the chosen script.
 */
using System.IO;
using GalaSoft.MvvmLight;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.DataImport;

namespace NormeRex.Desktop.Wizard.Steps.ViewModels
{
    public class ScriptFileViewModel : ViewModelBase
    {
        private readonly string _displayName;
        private readonly string _type;
        private readonly string _path;
        private readonly ImportMethod _importMethod;
        private readonly bool _isFallback;

        /// <summary>
        /// Builds the fallback entry with an empty path; _importMethod keeps its default enum
        /// value.
        /// </summary>
        public ScriptFileViewModel()
        {
            _path = string.Empty;
            _type = "None";
            _displayName = "Do not use these import methods";
            _isFallback = true;
        }

        public ScriptFileViewModel(ImportScriptData scriptData)
        {
            _path = scriptData.FilePath;
            // A blank or whitespace display name falls back to the file name, so a path ending in
            // run.xml is shown as "run.xml".
            _displayName = string.IsNullOrWhiteSpace(scriptData.DisplayName) ? System.IO.Path.GetFileName(scriptData.FilePath) : scriptData.DisplayName;
            _type = BuildType(scriptData);
            _importMethod = scriptData.ImportMethod;
        }


        public string DisplayName => _displayName;
        public string Type => _type;
        public string Path => _path;
        public ImportMethod ImportMethod => _importMethod;
        public bool IsFallback => _isFallback;

        public ImportConfiguration GetImportConfiguration()
        {
            switch (ImportMethod)
            {
                case ImportMethod.MIS:
                    // MIS and Custom entries pass the script path into their method-specific
                    // settings.
                    return new ImportConfiguration(this.ImportMethod,
                        ImportMethodSettings.MIS(new MISConfig(this.Path, false)), false);
                case ImportMethod.Custom:
                    return new ImportConfiguration(this.ImportMethod,
                        ImportMethodSettings.Custom(this.Path), false);
                // Every other method, including the fallback entry's default value, gets a
                // configuration with no path-based settings.
                default:
                    return new ImportConfiguration(this.ImportMethod, false);
            }
        }

        private string BuildType(ImportScriptData scriptData)
        {
            // The rack check runs first, so data flagged both rack and custom is labelled "Rack";
            // data with neither flag is labelled "Microplate".
            if (scriptData.IsRackScript) { return "Rack"; }
            if (scriptData.IsCustom) { return "Custom"; }
            return "Microplate";
        }
    }
}
