namespace NormeRex.Desktop.Analysis.Core.Scripting
{
    using System;
    using System.IO;
    using System.Linq;
    using NormeRex.Desktop.Analysis.Package;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Packages;

    /// <summary>
    /// Dependencies required to operate script folders.
    /// </summary>
    public class AnalysisScriptFolderData : MarshalByRefObject, IScriptFolderData
    {
        private readonly IAssayData assayData;

        private readonly ILog log;

        private readonly PackageContent package;

        public AnalysisScriptFolderData(PackageContent package, IAssayData assayData, ILog log)
        {
            this.package = package ?? throw new ArgumentNullException(nameof(package));
            this.assayData = assayData ?? throw new ArgumentNullException(nameof(assayData));
            this.log = log ?? throw new ArgumentNullException(nameof(log));

            // The handler is never detached, so this object stays referenced by the package for as
            // long as the package lives.
            this.Package.PackagePathsUpdated += this.PackagePathsUpdated;
        }

        /// <summary>
        /// Occurs when the file paths are updated.
        /// </summary>
        public event EventHandler PathsUpdated;

        private IAssayData AssayData => this.assayData;

        private ILog Log => this.log;

        private PackageContent Package => this.package;

        private IAssayPackageProtocol Protocol => this.Package.Protocol;

        private IAssayPackageResults Results => this.Package.Results;

        /// <summary>
        /// Gets the script file paths.
        /// </summary>
        public string[] ScriptFilePaths => this.Protocol.EventScriptFilePaths.ToArray();

        /// <summary>
        /// Gets the global script file paths.
        /// </summary>
        public string[] GlobalScriptFilePaths
        {
            get
            {
                // A missing global scripts folder yields an empty list instead of an enumeration
                // error.
                if (!Directory.Exists(this.AssayData.ScriptsFolderPath))
                {
                    return Array.Empty<string>();
                }

                // Only top-level files whose names end in ".Script.xml" are included; subfolders
                // are not searched.
                return Directory.EnumerateFiles(this.AssayData.ScriptsFolderPath, "*.Script.xml")
                    .ToArray();
            }
        }

        /// <summary>
        /// Gets the local event scripts folder.
        /// </summary>
        public string LocalEventScriptsFolder => this.Protocol?.UnPackedFolder;

        /// <summary>
        /// Gets the global event scripts folder.
        /// </summary>
        public string GlobalEventScriptsFolder => this.AssayData.ScriptsFolderPath;

        /// <summary>
        /// Gets the local assemblies folder.
        /// </summary>
        public string LocalAssembliesFolder => this.GetAssembliesFolder();

        /// <summary>
        /// Gets the file path that script logs should be written to..
        /// </summary>
        public string ScriptLogsFile => this.GetScriptLogsFilePath();

        /// <summary>
        /// The delegate is copied first, so a handler removed during the call cannot cause a null
        /// invocation.
        /// </summary>
        private void OnPathsUpdated()
        {
            var handler = this.PathsUpdated;

            handler?.Invoke(this, EventArgs.Empty);
        }

        private string GetAssembliesFolder()
        {
            var path = this.Results?.AssembliesFolder;
            // Directory.Exists returns false for a null path, so a missing results package falls
            // back to the protocol assemblies folder.
            var pathExists = Directory.Exists(path);
            var result = pathExists ? path : this.Package.Protocol.AssembliesFolder;
            this.Log.Debug($"AnalysisScriptFolderData.GetAssembliesFolder() => {result}");
            return result;
        }

        private string GetScriptLogsFilePath()
        {
            // Each package writes its own log file, named after the current package, inside the
            // shared scripts log folder.
            return Path.Combine(this.AssayData.ScriptsLogsFolderPath, $"{this.Package.GetCurrentPackageName()}.script.log");
        }

        private void PackagePathsUpdated(object sender, EventArgs e)
        {
            this.OnPathsUpdated();
        }
    }
}
