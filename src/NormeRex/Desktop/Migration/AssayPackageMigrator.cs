/*
 * Migrates an assay package file in place. It unpacks the package, runs the analysis migration
 * processor on the unpacked content, and repacks to the same path only when the migration returns
 * true. Protocol packages are migrated directly, using the version read from their assay XML.
 * Results packages migrate every version plus the NUV entry, and for each existing version they
 * also unpack, migrate and repack the protocol package that version refers to. The boolean results
 * are OR-combined, so one true anywhere triggers the outer repack.
 */
namespace NormeRex.Desktop.Migration
{
    using System;
    using System.Linq;

    using AssayMigrations;

    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Packages;

    public class AssayPackageMigrator
    {
        private readonly IAssayPackageManager assayPackageManager;

        private readonly ILog log;

        private readonly AnalysisMigrationProcessor analysisMigrationProcessor;

        /// <summary>
        /// All three arguments are required. assayData goes straight into a new
        /// AnalysisMigrationProcessor, which builds its file migrators from it.
        /// </summary>
        public AssayPackageMigrator(IAssayPackageManager assayPackageManager, IAssayData assayData, ILog log)
        {
            if (assayPackageManager == null)
            {
                throw new ArgumentNullException(nameof(assayPackageManager));
            }

            this.assayPackageManager = assayPackageManager;
            this.log = log ?? throw new ArgumentNullException(nameof(log));
            this.analysisMigrationProcessor = new AnalysisMigrationProcessor(assayData ?? throw new ArgumentNullException(nameof(assayData)));
        }

        private IAssayPackageManager AssayPackageManager => this.assayPackageManager;

        private ILog Log => this.log;

        private AnalysisMigrationProcessor AnalysisMigrationProcessor => this.analysisMigrationProcessor;

        /// <summary>
        /// Pack runs inside the using block, so it reads the unpacked folder before the package is
        /// disposed. When the migration returns false, the original package file is not rewritten.
        /// </summary>
        public void Migrate(string packagePath)
        {
            this.Log.Debug("Package " + packagePath + " migration process started.");
            using (var package = this.AssayPackageManager.UnPack(packagePath))
            {
                this.Log.Debug("Package " + packagePath + " loaded, unpacked folder: " + package.UnPackedFolder);

                var migrationResult = this.AssayPackageMigrationProcess(package);
                this.Log.Debug($"Migration finished, result: {migrationResult}.");

                if (migrationResult)
                {
                    this.AssayPackageManager.Pack(package.UnPackedFolder, packagePath);
                    this.Log.Debug("Migrated files packed to " + packagePath + ".");
                }
            }
        }

        private bool AssayPackageMigrationProcess(IAssayPackage assayPackage)
        {
            // The protocol case is tested first, so a package implementing both interfaces is
            // treated as a protocol. A package matching neither case returns false and is never
            // repacked.
            switch (assayPackage)
            {
                case IAssayPackageProtocol protocol:
                    return this.AssayPackageProtocolMigrationProcess(protocol);

                case IAssayPackageResults results:
                    return this.AssayPackageResultsMigrationProcess(results);

                default:
                    return false;
            }
        }

        private bool AssayPackageProtocolMigrationProcess(IAssayPackageProtocol protocolPackage)
        {
            return this.AnalysisMigrationProcessor.Migrate(this.PackageVersion(protocolPackage), protocolPackage.UnPackedFolder);
        }

        private bool AssayPackageResultsMigrationProcess(IAssayPackageResults resultsPackage)
        {
            var migrationResult = false;

            // Union appends NUV without duplicates, so NUV is processed once even if Versions
            // already contains it. Using |= instead of || keeps every version processed after one
            // returns true.
            foreach (var versionPackage in resultsPackage.Versions.Union(new[] { resultsPackage.NUV }))
            {
                migrationResult |= this.AssayPackageResultsVersionMigrationProcess(versionPackage);
            }

            return migrationResult;
        }

        private bool AssayPackageResultsVersionMigrationProcess(IAssayPackageResultsVersion version)
        {
            if (!version.Exists)
            {
                // A missing version counts as true, which alone makes the enclosing results
                // package get repacked.
                return true;
            }

            this.Log.Debug("Result package " + version.Path + " migration process started.");
            // The protocol file is unpacked on its own. The as-cast yields null for a non-protocol
            // package, and that version then returns false.
            using (var protocolPackage = this.AssayPackageManager.UnPack(version.AssayProtocolFilePath) as IAssayPackageProtocol)
            {
                if (protocolPackage == null)
                {
                    return false;
                }

                this.Log.Debug("Protocol package " + version.AssayProtocolFilePath + " loaded, unpacked folder: " + protocolPackage.UnPackedFolder);

                // The version is read before the protocol is migrated, so the results folder is
                // migrated against the protocol's pre-migration version.
                var analysisVersion = this.PackageVersion(protocolPackage);

                var protocolMigrationResult = this.AssayPackageProtocolMigrationProcess(protocolPackage);
                var versionMigrationResult = this.AnalysisMigrationProcessor.Migrate(analysisVersion, version.Path);
                // The protocol file is repacked even when both migrations return false.
                this.AssayPackageManager.Pack(protocolPackage.UnPackedFolder, version.AssayProtocolFilePath);

                return protocolMigrationResult || versionMigrationResult;
            }
        }

        private Version PackageVersion(IAssayPackageProtocol protocolPackage)
        {
            // The null-conditionals turn a missing root element or a missing version attribute
            // into null instead of throwing.
            var dataVersion = protocolPackage.AssayXml.DocumentElement?.Attributes["version"]?.Value;

            // A null or empty value gives 0.0, while "2.1" gives 2.1. The Version constructor
            // throws on a malformed string such as "abc".
            return string.IsNullOrEmpty(dataVersion) ? new Version(0, 0) : new Version(dataVersion);
        }
    }
}
