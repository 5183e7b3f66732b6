using NormeRex.PlugIns.ImportMethod;
using System;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.SpectralCPM
{
    /// <summary>
    /// Import entry point for spectral and CPM result files. Both operations delegate to one shared
    /// Wizard2XmlImportMethod, so compatibility rules and parsing live there; this class only
    /// supplies the display name, description and the SpectralCpmImporter.
    /// </summary>
    public class Wizard2XmlSpectralCpm : MarshalByRefObject, IImportMethodCustom
    {
        private const string ImportMethodDescription = "Wizard2XmlSpectralCpm";
        public string Name => "WIZARD² (Spectral and CPM)";
        private Wizard2XmlImportMethod Wizard2XmlImportMethod { get; }

        public Wizard2XmlSpectralCpm()
        {
            // Name is read here, so the display name passed to the shared importer always matches
            // the one shown to users.
            Wizard2XmlImportMethod = new Wizard2XmlImportMethod(
                Name, ImportMethodDescription, new SpectralCpmImporter());
        }

        /// <summary>
        /// Checks whether the file can be imported by this import method.
        /// </summary>
        /// <param name="file">File to check</param>
        /// <param name="context">Context Parameters for import</param>
        /// <returns>True if the file is compatible.</returns>
        public bool CheckCompatibility(IImportFile file, IImportContext context) =>
            Wizard2XmlImportMethod.CheckCompatibility(file, context);

        /// <summary>
        /// Initiate data import.
        /// </summary>
        /// <param name="file">File to import</param>
        /// <param name="context">Context Parameters for import</param>
        /// <returns><see cref="ICustomImportResult"/> with all data fetched with the import.</returns>
        public ICustomImportResult Import(IImportFile file, IImportContext context) =>
            Wizard2XmlImportMethod.Import(file, context);
    }
}
