/*
 * Answers export questions about the open assay package: file names, versions and config paths.
 * Each value is read on call from the data hub, the package content and the package operations
 * passed in. Nothing is cached, so every getter reflects the package state at the time of the
 * call. Results names all come through one private lookup that prefers the path the package
 * operations report and falls back to the original results path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.Packages;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;

namespace ImportWizard
{
    internal class AssayPackageExports : IAssayPackageExports
    {
        private readonly IAssayPackageContent _package;
        private readonly IAssayPackageOperations _packageOperations;
        private readonly AssayProtocolDataHub _dataHub;

        public AssayPackageExports(AssayProtocolDataHub dataHub, IAssayPackageContent package, IAssayPackageOperations packageOperations)
        {
            _dataHub = dataHub ?? throw new ArgumentNullException(nameof(dataHub));
            _package = package ?? throw new ArgumentNullException(nameof(package));
            _packageOperations = packageOperations ?? throw new ArgumentNullException(nameof(packageOperations));
        }

        private IAssayPackageContent Package => _package;
        private IAssayPackageOperations PackageOperations => _packageOperations;
        private AssayProtocolDataHub DataHub => _dataHub;

        public string GetProtocolFileNameBase() => Path.GetFileNameWithoutExtension(DataHub.GetProtocolOriginalFileName());

        public string GetProtocolFileName() => Package.OriginalProtocolPath;

        public string GetResultsFileNameBase() => Path.GetFileNameWithoutExtension(GetResultsFilePathRaw());

        public string GetResultsFileName() => Path.GetFileName(GetResultsFilePathRaw());

        public string GetNormeRexDesktopVersion() => AssayProtocolDataHub.AppVersion.ToString();

        /// <summary>
        /// With no results or no latest version the next number is "1". Otherwise it is the stored
        /// count plus one, so 3 versions give "4", formatted with the invariant culture.
        /// </summary>
        public string GetNextCalculatedVersionNumber()
        {
            return Package.Results?.Latest == null ? "1" : (Package.Results.NumberVersions + 1).ToString(CultureInfo.InvariantCulture);
        }

        public IEnumerable<string> GetFilePathConfigPaths() => Package.Protocol.FilePathConfigPaths;

        public IEnumerable<string> GetResultsExportConfigPaths() => Package.Protocol.ResultsExportConfigPaths;

        /// <summary>
        /// A null or empty path from GetResultsFilePath(false) falls back to OriginalResultsPath,
        /// so the results name getters still yield a value when the operations report none.
        /// </summary>
        string GetResultsFilePathRaw()
        {
            var path = PackageOperations.GetResultsFilePath(false);
            return !string.IsNullOrEmpty(path) ? path : Package.OriginalResultsPath;
        }

        public string GetProtocolName() => GetProtocolFileNameBase();

        public string MainResultsFilename => GetResultsFileNameBase();

        public string MainResultsPath => GetResultsFilePathRaw();
    }
}
