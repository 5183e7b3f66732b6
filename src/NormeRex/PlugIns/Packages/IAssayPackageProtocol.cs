using System.Collections.Generic;
using System.Xml;

namespace NormeRex.PlugIns.Packages
{
    /// <summary>
    /// A protocol also carries binaries and signatures, so disposing it also disposes the unpacked
    /// package.
    /// </summary>
    public interface IAssayPackageProtocol : IPackageWithBinaries, IAssayPackageWithSignatures
    {
        /// <summary>
        /// Main configuration file (absolute path)
        /// </summary>
        string AssayXmlFilePath { get; }

        /// <summary>
        /// Path to run-details.xml of protocol package. Totally, this file must exist 
        /// only in results package
        /// </summary>
        string AssayRunDetailsFilePath { get; }  //  run-details.xml

        /// <summary>
        /// Path to bindings.xml of protocol package. Totally, this file must exist 
        /// only in results package
        /// </summary>
        string AssayBindingsFilePath { get; }

        /// <summary>
        /// Custom template containing formulas and other settings for report
        /// </summary>
        string ReportTemplateDocxPath { get; }

        /// <summary>
        /// Transformations for results
        /// </summary>
        IEnumerable<string> XslTransformFilePaths { get; }

        /// <summary>
        /// Custom exporting plugins
        /// </summary>
        IEnumerable<string> ExportPluginFilePaths { get; }

        /// <summary>
        /// This is the loaded form of AssayXmlFilePath. Edits to it and to the file are separate
        /// until one is written back to the other.
        /// </summary>
        XmlDocument AssayXml { get; }

        /// <summary>
        /// Each sequence property lists absolute file paths and may be empty when the package has
        /// no such files.
        /// </summary>
        IEnumerable<string> ResultsExportConfigPaths { get; }

        string ReportExtrasPath { get; }

        string QualityControlSettingsPath { get; }

        IEnumerable<string> FilePathConfigPaths { get; }

        /// <summary>
        /// AssayLogo, AssayLogoLink and PdfLink are single strings, which may be empty when the
        /// protocol defines none.
        /// </summary>
        string AssayLogo { get; }

        string AssayLogoLink { get; }

        string PdfLink { get; }

        /// <summary>
        /// Layout data is returned as a sequence of strings, one entry per layout item.
        /// </summary>
        IEnumerable<string> LayoutRawData { get; }

        IEnumerable<string> LayoutFieldData { get; }

        IEnumerable<string> DaqXmlFilePaths { get; }

        IEnumerable<string> ImportFilePaths { get; }

        IEnumerable<string> EventScriptFilePaths { get; }

    }
}
