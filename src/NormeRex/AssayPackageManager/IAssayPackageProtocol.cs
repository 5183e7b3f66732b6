/*
 * Declares the protocol kind of package, which adds members for the many files a protocol carries
 * to the base package and binaries folders. These include the assay definition, run details,
 * bindings, report template, transforms, plugins, configurations, layouts, imports, scripts and
 * signatures. Members for a single file are strings, and members for groups of files are
 * sequences.
 */
namespace NormeRex.AssayPackageManager
{
    public interface IAssayPackageProtocol : IAssayPackage, IPackageWithBinaries
    {
        string AssayXmlFilePath { get; }
        string AssayRunDetailsFilePath { get; }
        string AssayBindingsFilePath { get; }
        string ReportTemplateDocxPath { get; }
        System.Collections.Generic.IEnumerable<string> XslTransformFilePaths { get; }
        System.Collections.Generic.IEnumerable<string> ExportPluginFilePaths { get; }
        /// <summary>
        /// Unlike the string and sequence members, this gives an already parsed XML document.
        /// </summary>
        System.Xml.XmlDocument AssayXml { get; }
        System.Collections.Generic.IEnumerable<string> ResultsExportConfigPaths { get; }
        string ReportExtrasPath { get; }
        string QualityControlSettingsPath { get; }
        System.Collections.Generic.IEnumerable<string> FilePathConfigPaths { get; }
        string AssayLogo { get; }
        string AssayLogoLink { get; }
        string PdfLink { get; }
        System.Collections.Generic.IEnumerable<string> LayoutRawData { get; }
        System.Collections.Generic.IEnumerable<string> LayoutFieldData { get; }
        System.Collections.Generic.IEnumerable<string> DaqXmlFilePaths { get; }
        System.Collections.Generic.IEnumerable<string> ImportFilePaths { get; }
        System.Collections.Generic.IEnumerable<string> EventScriptFilePaths { get; }
        string ElectronicSignaturesFilePath { get; }
    }
}
