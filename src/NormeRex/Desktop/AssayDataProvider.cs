/*
 * Supplies the desktop explorer with a fixed list of pages and data folders, a stored data root
 * path, and file-dialog filter strings for each folder. The root path is read from and written to
 * the user's explorer storage location on every access, so nothing is cached here. GetFileFilter
 * maps a folder name to its extension patterns and joins them into a semicolon-separated wildcard
 * list. A separate static class holds the same ten folder names as constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop
{
    public class AssayDataProvider : IAssayDataProvider
    {
        const string DataRootFilePathKey = "DataRootFilePath";
        readonly IPrimitiveStorage storage;
        readonly List<string> pageNames = new List<string> { "Welcome", "Nivo" };
        readonly List<string> folderNames = new List<string>
        {
            "Protocols",
            "Measurements",
            "Results",
            "Layouts",
            "Reports",
            "XSLT",
            "Tweaks",
            "QC",
            "Curves",
            "Scripts"
        };

        public AssayDataProvider(IPrimitiveStorage primitiveStorage)
        {
            // A null storage fails here at construction instead of on the first property access.
            storage = primitiveStorage ?? throw new ArgumentNullException(nameof(primitiveStorage));
        }

        IPrimitiveStorage Storage => storage;

        IPrimitiveLocation ExplorerLocation => Storage.User.MAD.Explorer;

        /// <inheritdoc/>
        public string DataRootFilePath
        {
            // An unset key yields the empty string passed as the default.
            get => ExplorerLocation.GetString(DataRootFilePathKey, "");
            set => ExplorerLocation.SetString(DataRootFilePathKey, value);
        }

        /// <inheritdoc/>
        public IEnumerable<string> PageNames => pageNames;

        /// <inheritdoc/>
        public IEnumerable<string> FolderNames => folderNames;

        /// <inheritdoc/>
        public string GetFileFilter(string folderName)
        {
            // This single-entry pattern is shared by Measurements and Reports, which both become
            // "*.*" and so match any file.
            var parts = new string[1];
            parts[0] = ".*";
            string[] patterns;
            if (folderName == "Protocols")
            {
                var parts1 = new string[2];
                parts1[0] = ".assay-protocol";
                parts1[1] = ".apr";
                patterns = parts1;
            }
            else if (folderName == "Measurements")
            {
                patterns = parts;
            }
            else if (folderName == "Results")
            {
                var parts0 = new string[2];
                parts0[0] = ".assay-results";
                parts0[1] = ".ars";
                patterns = parts0;
            }
            else if (folderName == "Layouts")
            {
                var parts2 = new string[2];
                parts2[0] = ".assay-samplelayout";
                parts2[1] = ".mlo";
                patterns = parts2;
            }
            else if (folderName == "Reports")
            {
                patterns = parts;
            }
            else
            {
                // Folders with no filter here (XSLT, Tweaks, QC, Curves, Scripts, or any unknown
                // name) get null; the name comparisons above are case-sensitive.
                return default;
            }

            // Each extension gets a "*" prefix, so Protocols gives "*.assay-protocol;*.apr".
            return string.Join(";", patterns.Select(extension => "*" + extension));
        }
    }
}

namespace AssayUtilities
{
    /// <summary>
    /// The values match the entries of FolderNames and the folder names tested in GetFileFilter.
    /// </summary>
    internal static class FolderConstants
    {
        public const string ProtocolsFolder = "Protocols";
        public const string MeasurementsFolder = "Measurements";
        public const string ResultsFolder = "Results";
        public const string LayoutsFolder = "Layouts";
        public const string ReportsFolder = "Reports";
        public const string XsltFolder = "XSLT";
        public const string TweaksFolder = "Tweaks";
        public const string QcFolder = "QC";
        public const string CurvesFolder = "Curves";
        public const string ScriptsFolder = "Scripts";
    }
}
