/*
 * Represents one results-version folder and finds its files by name suffix, rescanning the folder
 * on every property read instead of caching. Single-file properties share GetFileForExtension, and
 * ReportSideFilePaths builds its filter from ReportFilePath. Versions are equal when their folder
 * paths match ignoring case.
 */
using System;
using System.IO;
using System.Linq;
using NormeRex.AssayPackageManager;
using NormeRex.Common;

namespace AssayPackageInternal
{
    internal class AssayPackageResultsVersion : IAssayPackageResultsVersion
    {
        private readonly string _versionFolder;

        public AssayPackageResultsVersion(string versionFolder)
        {
            _versionFolder = versionFolder;
        }

        /// <summary>
        /// Yields the first enumerated match of *extension, or null when nothing matches. If the
        /// search throws, as for a missing folder, it logs and returns an empty string.
        /// </summary>
        private string GetFileForExtension(string fileExtension, string folder)
        {
            try
            {
                return Directory.EnumerateFiles(folder, $"*{fileExtension}").FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Failed to find a file *" + fileExtension + " in " + folder + ".", ex);
                return "";
            }
        }

        public bool Exists => Directory.Exists(_versionFolder);
        public string Path => _versionFolder;
        public string AssayProtocolFilePath => GetFileForExtension(".assay-protocol", _versionFolder);
        public string AssayRunDetailsFilePath => GetFileForExtension(".assayRunDetails.xml", _versionFolder);
        public string ReportFilePath => GetFileForExtension(".report.xml", _versionFolder);
        public string EvaluationResultFilePath => GetFileForExtension(".evaluationresult.xml", _versionFolder);
        /// <summary>
        /// Unlike the single-file properties, a missing folder makes this throw rather than log.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> AnalysisControlFilePaths => Directory.GetFiles(_versionFolder, "*.analysiscontrol.xml");

        public System.Collections.Generic.IEnumerable<string> ReportSideFilePaths
        {
            get
            {
                var fileName = System.IO.Path.GetFileName(ReportFilePath) ?? "";
                // For run1.report.xml the filter is run1*.*, so the result includes the report
                // itself and any other top-level file whose name starts with run1.
                var filter = fileName.Replace(".report.xml", "*.*");
                return Directory.GetFiles(_versionFolder, filter, SearchOption.TopDirectoryOnly);
            }
        }

        public bool Equals(IAssayPackageResultsVersion other)
        {
            if (other == null)
            {
                return false;
            }

            // Paths are compared as given to the constructor, without normalizing separators or
            // relative parts.
            return StringComparer.OrdinalIgnoreCase.Equals(Path, other.Path);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IAssayPackageResultsVersion);
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }

        public override string ToString()
        {
            return Path;
        }
    }
    
}
