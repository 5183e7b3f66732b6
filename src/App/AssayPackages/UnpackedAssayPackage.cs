/*
 * Exposes the paths and settings of an assay package that has been unpacked into a folder by the
 * base package class. The constructor resolves the main assay XML first, then reads root
 * attributes (logo, logo link, PDF link) and layout entries from that XML to build further paths.
 * Each file name taken from the XML goes through GetUnpackedFile, which turns names that are empty
 * or point outside the unpacked folder into null. Some values are captured once at construction,
 * while others are rebuilt on every property access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;

namespace App.AssayPackages
{
    internal sealed class UnpackedAssayPackage : FolderPackage, IAssayPackageProtocol, IAssayPackageWithSignatures
    {
        private readonly string assayXmlFilePath;
        private readonly string assayLogo;
        private readonly string assayLogoLink;
        private readonly string pdfLink;
        private readonly IEnumerable<string> layoutRawData;
        private readonly IEnumerable<string> layoutFieldData;
        private readonly IEnumerable<string> daqXmlFilePaths;
        public UnpackedAssayPackage(IFileStorage packageStorage, ISandbox sandbox, ILog log, string password) 
            : base (packageStorage, sandbox, log, password)
        {
            // Must run first: every later step reads AssayXml, which loads the file at this path,
            // and this call throws if the package holds no assay config.
            this.assayXmlFilePath = GetAssayXmlFilePath();
            // A missing logo attribute gives null, and GetUnpackedFile passes that on as null.
            this.assayLogo = GetUnpackedFile(GetLogoFileName());
            this.assayLogoLink = GetLogoLinkValue();
            this.pdfLink = GetPdfLinkValue();
            // Deferred query: each enumeration re-runs GetLayoutRawDataFiles, which reloads and
            // reparses the assay XML from disk; layouts without a RawData attribute yield a null
            // entry.
            this.layoutRawData = from layoutDataFileName in GetLayoutRawDataFiles() select GetUnpackedFile(layoutDataFileName);
            this.layoutFieldData = from layoutDataFileName in GetLayoutFieldDataFiles() select GetUnpackedFile(layoutDataFileName);
            // Obtained once here, unlike the import, script and export lists below, which call
            // ListFiles on every access.
            this.daqXmlFilePaths = EnumerateFiles(".daq.xml", string.Empty);
        }

        public string AssayXmlFilePath
        {
            get { return this.assayXmlFilePath; }
        }

        public string AssayRunDetailsFilePath
        {
            get
            {
                // Looked up on every access rather than cached; null when no matching file exists.
                return GetAssayRunDetailsFilePath();
            }
        }

        public string AssayBindingsFilePath
        {
            get { return GetAssayBindingsFilePath(); }
        }

        public string ReportTemplateDocxPath
        {
            get
            {
                return Path.Combine(this.UnPackedFolder, "Template.docx");
            }
        }

        public IEnumerable<string> XslTransformFilePaths
        {
            // Enumerated lazily from the unpacked folder on each access, so files added or removed
            // later are seen.
            get { return Directory.EnumerateFiles(this.UnPackedFolder, "*.xslt"); }
        }

        public IEnumerable<string> ExportPluginFilePaths
        {
            get { return Directory.EnumerateFiles(this.UnPackedFolder, "*ExportPlugin.dll"); }
        }

        public string AssayLogo
        {
            get { return this.assayLogo; }
        }

        public string AssayLogoLink
        {
            get { return this.assayLogoLink; }
        }

        public string PdfLink
        {
            get { return this.pdfLink; }
        }

        public IEnumerable<string> LayoutRawData
        {
            get { return layoutRawData; }
        }

        public IEnumerable<string> LayoutFieldData
        {
            get { return layoutFieldData; }
        }

        public IEnumerable<string> DaqXmlFilePaths
        {
            get { return this.daqXmlFilePaths; }
        }

        public IEnumerable<string> ImportFilePaths
        {
            get { return ListFiles(".import.xml", string.Empty); }
        }

        public IEnumerable<string> EventScriptFilePaths
        {
            get { return ListFiles(".script.xml", string.Empty); }
        }

        /// <summary>
        /// Parses the file again on every access, so callers that change the returned document do
        /// not affect later reads.
        /// </summary>
        public XmlDocument AssayXml
        {
            get
            {
                return GetAssayXml();
            }
        }

        public IEnumerable<string> ResultsExportConfigPaths
        {
            get { return ListFiles(".resultsexport.xml", string.Empty); }
        }

        public string ReportExtrasPath
        {
            get { return Path.Combine(this.UnPackedFolder, "extras.report.xml"); }
        }

        public string QualityControlSettingsPath
        {
            get { return Path.Combine(this.UnPackedFolder, "settings.qc.xml"); }
        }

        public IEnumerable<string> FilePathConfigPaths
        {
            get { return ListFiles(".filepath.xml", string.Empty); }
        }

        public string ElectronicSignaturesFilePath
        {
            get { return Path.Combine(UnPackedFolder, "esig.xml"); }
        }

        public string ContentFolder
        {
            get { return Path.Combine(this.UnPackedFolder, "Content"); }
        }

        public string AssembliesFolder
        {
            get { return Path.Combine(this.UnPackedFolder, "Assemblies"); }
        }

        private string GetAssayXmlFilePath()
        {
            // Only the first match is used; the throw covers the case where no assay config is
            // found.
            var result = EnumerateFiles(".assay.xml", string.Empty).FirstOrDefault();
            if (string.IsNullOrEmpty(result))
            {
                throw new Exception("There should be exactly one assay config in the package");
            }
            return result;
        }

        private string GetAssayRunDetailsFilePath()
        {
            return EnumerateFiles(".assayRunDetails.xml", string.Empty).FirstOrDefault();
        }

        private string GetAssayBindingsFilePath()
        {
            return EnumerateFiles(".bindings.xml", string.Empty).FirstOrDefault();
        }

        /// <summary>
        /// Resolves a package-relative name from the assay XML to a full path, or null when the
        /// name is empty or the path would leave the unpacked folder.
        /// </summary>
        private string GetUnpackedFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            var result = Path.Combine(this.UnPackedFolder, fileName);
            // Normalizes mixed separators so names written with '/' in the XML resolve to the same
            // form as native paths before the containment check.
            result = result.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            // For example, a logo value of "../../other.png" resolves above the unpacked folder
            // and yields null; a rooted value replaces the folder entirely in Path.Combine and is
            // kept only if it still lies inside.
            if (!IsInsideUnpackedFolder(result))
            {
                return null;
            }

            return result;
        }

        private bool IsInsideUnpackedFolder(string path)
        {
            // An empty folder falls back to the current directory so GetFullPath has a valid
            // argument.
            var baseFolder = Path.GetFullPath(string.IsNullOrEmpty(this.UnPackedFolder) ? "." : this.UnPackedFolder);
            // The trailing separator stops a sibling such as "C:\pkg2\a.png" from passing as
            // inside "C:\pkg".
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            // Both sides are full paths, so ".." segments are already resolved; the comparison
            // ignores case.
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        private XmlDocument GetAssayXml()
        {
            using (var streamReader = new StreamReader(this.AssayXmlFilePath))
            {
                var xmlContent = streamReader.ReadToEnd();
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlContent);
                return xmlDoc;
            }
        }

        private IEnumerable<string> GetLayoutRawDataFiles()
        {
            // Returns a lazy sequence of the RawData attribute values, one per Layout or
            // UserLayout child of the first Layouts element anywhere in the document.
            var assayElement = this.AssayXml.DocumentElement;
            if (assayElement == null)
            {
                yield break;
            }

            var layoutsNode = assayElement.GetElementsByTagName("Layouts")[0];
            if (layoutsNode == null)
            {
                yield break;
            }

            var userLayouts = layoutsNode.SelectNodes("Layout|UserLayout");
            if (userLayouts == null)
            {
                yield break;
            }

            foreach (var userLayout in userLayouts.Cast<XmlNode>())
            {
                var userLayoutAttributes = userLayout.Attributes;
                if (userLayoutAttributes == null)
                {
                    continue;
                }

                // A missing attribute becomes an empty string rather than being skipped, so the
                // result keeps one entry per layout and GetUnpackedFile later maps it to null.
                var inputRepositoryId = userLayoutAttributes["RawData"]?.Value ?? string.Empty;

                yield return inputRepositoryId;
            }
        }

        private IEnumerable<string> GetLayoutFieldDataFiles()
        {
            // Same walk as GetLayoutRawDataFiles but reads the FieldData attribute, so both
            // sequences line up layout by layout.
            var assayElement = this.AssayXml.DocumentElement;
            if (assayElement == null)
            {
                yield break;
            }

            var layoutsNode = assayElement.GetElementsByTagName("Layouts")[0];
            if (layoutsNode == null)
            {
                yield break;
            }

            var userLayouts = layoutsNode.SelectNodes("Layout|UserLayout");
            if (userLayouts == null)
            {
                yield break;
            }

            foreach (var userLayout in userLayouts.Cast<XmlNode>())
            {
                var userLayoutAttributes = userLayout.Attributes;
                if (userLayoutAttributes == null)
                {
                    continue;
                }

                var inputRepositoryId = userLayoutAttributes["FieldData"]?.Value ?? string.Empty;

                yield return inputRepositoryId;
            }
        }

        private string GetLogoFileName()
        {
            return GetAssayXmlAttribute("logo");
        }

        private string GetLogoLinkValue()
        {
            return GetAssayXmlAttribute("logoLink");
        }

        private string GetPdfLinkValue()
        {
            return GetAssayXmlAttribute("pdfExternal");
        }

        /// <summary>
        /// Reads an attribute of the root element only; returns null when the document has no root
        /// or the attribute is absent, and an empty string when it is present but empty.
        /// </summary>
        private string GetAssayXmlAttribute(string targetAttribute)
        {
            var docElement = this.AssayXml.DocumentElement;
            var attribute = docElement?.Attributes[targetAttribute];
            if (attribute == null)
            {
                return null;
            }

            return attribute.Value;
        }
    }
}
