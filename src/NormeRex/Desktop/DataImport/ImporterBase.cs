/*
 * Base for importers: services are taken from a dependency container once, subclasses implement
 * PerformImport, and DoImport is the shared path they can call. DoImport opens a nested sandbox,
 * turns the setout's Import config into an ImportConfiguration, passes it with the source and
 * target data type to the import manager, then adds the configured script path to successful MIS
 * results. Building the MIS settings copies a relative script's folder, plus an optional bridge
 * DLL, into the sandbox root, so that copy happens before the import runs.
 */
using System;
using System.IO;
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.Types;
using ImportSupport;

namespace NormeRex.Desktop.DataImport
{
    public abstract class ImporterBase : IImporter
    {
        private readonly IDependencyContainer container;
        private readonly IImportManager importManager;
        private readonly IImportConfigProvider importConfigProvider;
        private readonly INormeRexDesktopLocations locations;
        private readonly ISandbox sandbox;
        private readonly AnalysisLaunchParameters launchParameters;

        /// <summary>
        /// All services are resolved here in the constructor, not on first use, so later calls read
        /// only the cached fields.
        /// </summary>
        protected ImporterBase(IDependencyContainer container)
        {
            if (container == null) throw new ArgumentNullException("container");
            this.container = container;

            this.importManager = Container.Resolve<IImportManager>();
            this.importConfigProvider = Container.Resolve<IImportConfigProvider>();
            this.locations = Container.Resolve<INormeRexDesktopLocations>();
            this.sandbox = Container.Resolve<ISandbox>();
            this.launchParameters = Container.Resolve<AnalysisLaunchParameters>();
        }

        private IDependencyContainer Container
        {
            get { return container; }
        }

        protected IImportManager ImportManager
        {
            get { return importManager; }
        }

        private IImportConfigProvider ImportConfigProvider
        {
            get { return importConfigProvider; }
        }

        private INormeRexDesktopLocations Locations
        {
            get { return locations; }
        }

        private ISandbox Sandbox
        {
            get { return sandbox; }
        }

        private AnalysisLaunchParameters LaunchParameters
        {
            get { return launchParameters; }
        }

        public abstract AutomaticImportResult PerformImport(ImportSetout importSetout, ImportSource importSource);

        protected IImportResult DoImport(ImportSetout importSetout, ImportSource importSource)
        {
            // Config building and the import both run inside this using block, so files copied
            // under importSandbox.Root exist while ImportManager.Import runs; the sandbox is
            // disposed on return.
            using (var importSandbox = Sandbox.CreateNested("ImportContext"))
            {
                var importConfiguration = CreateImportConfiguration(importSetout, importSandbox.Root);
                // The import manager built (the IImportManager contract) takes the source, configuration and data type only.
                var result = ImportManager.Import(importSource, importConfiguration, importSetout.ImportTarget.DataType);

                // The result reports the script path as written in the config, not the sandbox
                // copy that CreateMISConfig produced.
                return FillInScriptPath(result, importSetout.ImportConfig);
            }

        }

        /// <summary>
        /// Mutates and returns the same object; it changes only a successful MIS result that is a
        /// concrete ImportResult and whose config has a non-empty ScriptFilePath, otherwise returns
        /// it untouched.
        /// </summary>
        private IImportResult FillInScriptPath(IImportResult result, Import importConfig)
        {
            if (result.Success)
            {
                if (result.ImportedMethod == ImportMethod.MIS)
                {
                    var misResult = result as ImportResult;
                    if (misResult != null)
                    {
                        if (!string.IsNullOrEmpty(importConfig?.ScriptFilePath))
                        {
                            misResult.ScriptFilePath = importConfig.ScriptFilePath;
                        }
                    }
                }
            }
            return result;
        }

        private ImportConfiguration CreateImportConfiguration(ImportSetout importSetout, string sandBoxRoot)
        {
            var importMethod = importSetout.ImportConfig == null
                ? (ImportMethod?)null
                : importSetout.ImportConfig.Method;

            return new ImportConfiguration(
                importMethod,
                CreateImportMethodConfig(importSetout.ImportConfig, sandBoxRoot),
                tryAllOnError: importSetout.TryAllOnError);
        }

        /// <summary>
        /// A null config gives a null method, which matches no case, so it reaches Default; the
        /// cases can then dereference importConfig without a null check. ParseCells without
        /// ParseSettings and Direct with neither settings source also break to Default.
        /// </summary>
        private Data.Import.ImportMethodSettings CreateImportMethodConfig(Import importConfig, string sandBoxRoot)
        {
            switch (importConfig?.Method)
            {
                case ImportMethod.Custom:
                    return Data.Import.ImportMethodSettings.Custom(importConfig.Implementation);
                case ImportMethod.MIS:
                    return Data.Import.ImportMethodSettings.MIS(CreateMISConfig(importConfig, sandBoxRoot));
                case ImportMethod.Cells:
                    if (importConfig.CellsReferences != null)
                        return Data.Import.ImportMethodSettings.Cells(importConfig.CellsReferences, importConfig.CellsMeta);
                    // Without a CellsReferences list, the single CellsReference is passed through
                    // RemoveFileName and the legacy settings are used.
                    return Data.Import.ImportMethodSettings.CellsLegacy(ImportCellsHelper.RemoveFileName(importConfig.CellsReference), importConfig.CellsMeta);
                case ImportMethod.ParseCells:
                    if (importConfig.ParseSettings != null && importConfig.CellsReferences != null)
                        return Data.Import.ImportMethodSettings.ParseCells(importConfig.ParseSettings, importConfig.CellsReferences, importConfig.CellsMeta);
                    if (importConfig.ParseSettings != null)
                        return Data.Import.ImportMethodSettings.ParseCellsLegacy(importConfig.ParseSettings, ImportCellsHelper.RemoveFileName(importConfig.CellsReference), importConfig.CellsMeta);
                    break;
                case ImportMethod.Direct:
                    if (importConfig.ListParseSettings != null)
                        return Data.Import.ImportMethodSettings.DirectCsv(importConfig.ListParseSettings);
                    if (!string.IsNullOrEmpty(importConfig.CellsReference))
                        return Data.Import.ImportMethodSettings.DirectCsv(importConfig.CellsReference.ParseListSettings());
                    break;
            }

            return Data.Import.ImportMethodSettings.Default;
        }

        private Data.Import.MISConfig CreateMISConfig(Import importConfig, string sandBoxRoot)
        {
            var scriptFilePath = CopyScriptAndItsDependencies(importConfig, sandBoxRoot);
            return new Data.Import.MISConfig(scriptFilePath);
        }

        /// <summary>
        /// An empty path gives null and a rooted path is used in place without copying. A relative
        /// one like "scripts/run.x" makes the whole ProtocolUnPackedFolder/scripts folder copy into
        /// the sandbox and returns sandboxRoot/run.x, flattening the subfolder.
        /// </summary>
        private string CopyScriptAndItsDependencies(Import importConfig, string sandBoxRoot)
        {
            if (string.IsNullOrEmpty(importConfig.ScriptFilePath))
            {
                return null;
            }

            var scriptFilePath = importConfig.ScriptFilePath;

            if (Path.IsPathRooted(importConfig.ScriptFilePath))
            {
                return scriptFilePath;
            }

            var sourcePath = Path.GetDirectoryName(Path.Combine(ImportConfigProvider.ProtocolUnPackedFolder, importConfig.ScriptFilePath));

            Copy(sourcePath, sandBoxRoot);

            return Path.Combine(sandBoxRoot, Path.GetFileName(importConfig.ScriptFilePath));
        }

        /// <summary>
        /// Creates dest if needed, then copies only the top-level files of source;
        /// Directory.GetFiles does not recurse into subfolders.
        /// </summary>
        private void Copy(string source, string dest)
        {
            if (!Directory.Exists(dest))
            {
                var destInfo = Directory.CreateDirectory(dest);
            }

            foreach (var file in Directory.GetFiles(source))
            {
                var dstFileName = Path.Combine(dest, Path.GetFileName(file));
                File.Copy(file, dstFileName);
            }

            // The bridge DLL is copied from Locations.WocFolder after the script files, and only
            // when it exists there; otherwise it is skipped without error.
            var bridge = "MisNet.dll";

            var settingSource = Path.Combine(Locations.WocFolder, bridge);
            if (File.Exists(settingSource))
            {
                File.Copy(settingSource, Path.Combine(dest, bridge));
            }
        }
    }
}
