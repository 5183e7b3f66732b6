using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.Common;

namespace NormeRex.ImportMethods.Custom
{
    /// <summary>
    /// A wrapper for managing methods that were implemented by users
    /// implementing IImportMethodCustom.
    /// </summary>
    public class Custom : IImportMethod<double>
    {
        private readonly CustomImportMethodProvider _provider = new CustomImportMethodProvider();
        private CultureInfo _specificCulture;

        #region IImportMethod Members

        /// <summary>
        /// Gets the import method enum.
        /// </summary>
        /// <value>The import method enum.</value>
        public NormeRex.Data.Xml.ImportMethod Method
        {
            get { return NormeRex.Data.Xml.ImportMethod.Custom; }
        }

        /// <summary>
        /// Gets the name of the method.
        /// </summary>
        /// <value>The import method name.</value>
        public string Name
        {
            get { return "Custom"; }
        }

        /// <summary>
        /// This method is not a fallback method.
        /// </summary>
        /// <value><c>true</c> if this instance is fallback; otherwise, <c>false</c>.</value>
        public bool IsFallback {
            get { return false; }
        }

        /// <summary>
        /// Gets the priority of this import method.
        /// </summary>
        /// <value>The priority ordering of imported methods.</value>
        public Int32 Priority
        {
            get { return 2; }
        }

        #region Multiple File Support

        /// <summary>
        /// Imports a single file using the custom import method.
        /// </summary>
        /// <param name="filePath">The path to the file to import.</param>
        /// <param name="context">The context constraints for this import.</param>
        /// <returns>An ImportResult.</returns>
        public ImportResult<double> Import(String filePath, ImportContext context)
        {
            return ImportFromSource(new ImportSource(filePath), context);
        }

        /// <summary>
        /// Imports one or more files of the same type using
        /// the custom import method.
        /// </summary>
        /// <param name="files">The paths to the files to import.</param>
        /// <param name="context">The context constraints for this import.</param>
        /// <returns>An ImportResult.</returns>
        public ImportResult<double> ImportMultipleFiles(IEnumerable<String> files, ImportContext context)
        {
            return ImportFromSource(new ImportSource(files), context);
        }

        #endregion Multiple File Support

        /// <summary>
        /// Sets the specific culture for the import method.
        /// </summary>
        /// <param name="cultureInfo">The culture info.</param>
        public void SetSpecificCulture(CultureInfo cultureInfo)
        {
            this._specificCulture = cultureInfo;
        }

        #endregion IImportMethod Members

        /// <summary>
        /// Imports data from the specified source using the specified context.
        /// </summary>
        /// <param name="source">The source to import from.</param>
        /// <param name="context">The contextual parameters to use for importing.</param>
        /// <returns>The ImportResult from the import operation.</returns>
        private ImportResult<Double> ImportFromSource(ImportSource source, ImportContext context)
        {
            String displayName;

            // Default result returned whenever no compatible plugin is found or the configured
            // plugin is missing or rejects the source.
            CustomImportResult results = new CustomImportResult("No import methods were found.");
            // With no configured plugin, every installed assembly is probed and exactly one must
            // accept the source.
            if (String.IsNullOrWhiteSpace(context.Config))
            {
                var scriptDataObjects = new List<ImportScriptData>();
                foreach (string assemblyPath in this._provider.GetImportMethods())
                {
                    if (this.CheckIsCompatible(assemblyPath, source, context, out displayName))
                    {
                        scriptDataObjects.Add(new ImportScriptData(assemblyPath, false, true, displayName));
                    }
                }

                // Zero matches gives the "not found" result, one match runs the import, and more
                // than one is an error because the choice would be ambiguous.
                switch (scriptDataObjects.Count)
                {
                    case 0:
                        return results.ToImportResult(context, null);
                    case 1:
                        var assemblyPath = scriptDataObjects.First().FilePath;
                        return this.ExecuteImportCall(assemblyPath, source, context).ToImportResult(context, assemblyPath);
                    default:
                        throw new AmbiguousImportScriptException("", scriptDataObjects.ToArray());
                }
            }

            // else if context.Config contains the name of the import method
            var scriptPath = this._provider.GetImportMethodFullPath(context.Config);
            // A configured name that doesn't exist on disk, or that rejects the source, falls back
            // to the "not found" result rather than throwing.
            if (File.Exists(scriptPath) && this.CheckIsCompatible(scriptPath, source, context, out displayName))
            {
                return this.ExecuteImportCall(scriptPath, source, context).ToImportResult(context, scriptPath);
            }

            return results.ToImportResult(context, null);
        }

        /// <summary>
        /// Wraps the compatibility probe so one broken plugin does not stop the search: ordinary
        /// failures are logged and count as incompatible.
        /// </summary>
        private bool CheckIsCompatible(string assembly, ImportSource importSource, ImportContext context, out String displayName)
        {
            displayName = null;
            try
            {
                Logger.Write.Debug(String.Format("Getting import method from assembly: {0}", assembly));
                var result = this.IsCompatible(assembly, importSource, context, out displayName);
                Logger.Write.Debug(String.Format("IsCompatible: {0}", result));
                return result;
            }
            catch (CustomImportMessageException)
            {
                throw;
            }
            catch (MeasurementsIncompatibleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write.Error(String.Format("Import method at {0} failed to import data.", assembly), ex);
                return false;
            }
        }

        /// <summary>
        /// A multi-file source is compatible only if the plugin accepts every file. An assembly
        /// without a plugin type makes the method null, so the dereference throws and the caller
        /// treats it as incompatible.
        /// </summary>
        private bool IsCompatible(string assembly, ImportSource importSource, ImportContext context, out String displayName)
        {
            var method = this._provider.GetImportMethod(assembly);
            displayName = method.Name;
            return importSource.IsSingle
                       ? method.CheckCompatibility(importSource.FilePath, context)
                       : importSource.FilePaths.All(filePath => method.CheckCompatibility(filePath, context));
        }

        /// <summary>
        /// Constructs the import method and executes the import.
        /// </summary>
        /// <param name="assembly">The full path of the import methods assembly.</param>
        /// <param name="importSource">The import source.</param>
        /// <param name="context">The import context containing metadata.</param>
        /// <returns>
        /// A CustomImportResult object containing the imported data
        /// </returns>
        private CustomImportResult ExecuteImportCall(string assembly, ImportSource importSource, ImportContext context)
        {
            try
            {
                Logger.Write.Debug(String.Format("Getting import method from assembly: {0}", assembly));
                CustomImportResult results = this.Import(assembly, importSource, context);
                Logger.Write.Debug("Import performed successfully.");
                return results;
            }
            catch (CustomImportMessageException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write.Error(String.Format("Import method at {0} failed to import data.", assembly), ex);
                return new CustomImportResult(ex.Message);
            }
        }

        /// <summary>
        /// Constructs the import method and executes the import.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="importSource">The import source.</param>
        /// <param name="context">The import context containing metadata.</param>
        /// <returns>
        /// A CustomImportResult object containing the imported data.
        /// </returns>
        private CustomImportResult Import(string assembly, ImportSource importSource, ImportContext context)
        {
            var method = this._provider.GetImportMethod(assembly);

            // A single file skips merging, so its result keeps all of its containers. The merge
            // takes only the first container of each file.
            if (importSource.IsSingle)
            {
                return ImportFromFile(importSource.FilePath, method, context);
            }

            var results =
                importSource.FilePaths
                            .Select(filePath => ImportFromFile(filePath, method, context))
                            .ToList();
            return MergeResults(results);
        }

        private CustomImportResult ImportFromFile(String filePath, IImportMethodCustom method, ImportContext context)
        {
            // Each file is rechecked just before import, so a file rejected here produces an error
            // result rather than an import attempt.
            if (!method.CheckCompatibility(filePath, context))
            {
                return new CustomImportResult($"This import method is incompatible with {filePath} and constraints.");
            }

            return method.Import(filePath);
        }

        /// <summary>
        /// Merges the results into a single ImportResult container if possible.
        /// </summary>
        /// <param name="results">The individual import results.</param>
        /// <returns>A merged container if possible, else a result holding the first error.</returns>
        private CustomImportResult MergeResults(IEnumerable<CustomImportResult> results)
        {
            var enumeratedResults = results?.ToList() ?? new List<CustomImportResult>();
            if (enumeratedResults.Count == 0)
            {
                return new CustomImportResult("No files were imported.");
            }

            var measurements = new List<Data.SupportedMeasurements>();
            var containers = new List<Data.Pmc.Container<double>>();
            String[] containerIds = null;
            var metaData = new List<MetaData>();

            for (var fileIndex = 0; fileIndex < enumeratedResults.Count; fileIndex++)
            {
                // A successful result with no containers is treated as a failure, since the merge
                // needs its first container.
                if (!enumeratedResults[fileIndex].Success || enumeratedResults[fileIndex].ImportedData.Count == 0)
                {
                    return new CustomImportResult(enumeratedResults[fileIndex].ErrorMessage);
                }

                measurements.Add(enumeratedResults[fileIndex].Measurements);
                containers.Add(enumeratedResults[fileIndex].ImportedData[0]);

                if (enumeratedResults[fileIndex].ContainerIDs != null)
                {
                    // The ID array is created the first time any file supplies IDs and sized to
                    // the file count. Files without IDs keep a default name. For example, with
                    // three plates where only file 2 has IDs, the result is "Plate 1", file 2's
                    // first ID, "Plate 3".
                    containerIds = containerIds ??
                        Enumerable.Range(1, enumeratedResults.Count)
                                    .Select(index => string.Format(
                                        "{0} {1}",
                                        enumeratedResults[fileIndex].Measurements.UsePlexContainers ? "Analyte" : "Plate",
                                        index))
                                    .ToArray();
                    containerIds[fileIndex] = enumeratedResults[fileIndex].ContainerIDs[0];
                }

                // Metadata names get a 1-based prefix so entries from different files stay
                // distinct. For example, file index 0 gets "Plate 1".
                var uFileIndex = fileIndex + 1;
                metaData.AddRange(enumeratedResults[fileIndex].MetaData.Select(data => MetaDataHelper.AppendNamePrefix(data, $"Plate {uFileIndex}")));
            }

            string dimensionsCsv;
            // Dimensions are checked only after every file has imported successfully, so an import
            // error takes precedence over a dimension mismatch.
            if (!ValidateDimensions(measurements, out dimensionsCsv))
            {
                throw new CustomImportMessageException(
                    string.Format("The selected data files contain data measured using different plate dimensions ({0}). ",
                                    dimensionsCsv) +
                    "Multiple plate data can only be processed for files measured using the same plate dimensions.");
            }

            // Measurements and the method description are taken from the first file. This relies
            // on all files sharing plate dimensions.
            return new CustomImportResult(
                metaData,
                containerData: new Data.Pmc.Containers<double>(containers),
                containerIds: containerIds,
                measurements: enumeratedResults[0].Measurements,
                importedMethodDesc: enumeratedResults[0].ImportedMethodDescription);
        }

        /// <summary>
        /// Succeeds when all plates have one distinct width and height. On failure the distinct
        /// sizes are listed, for example "8x12;16x24".
        /// </summary>
        private bool ValidateDimensions(IEnumerable<Data.SupportedMeasurements> measurements, out string dimensionsCsv)
        {
            var models = measurements
                .Select(m => new { m.Width, m.Height })
                .Distinct()
                .ToList();

            if (models.Count > 1)
            {
                dimensionsCsv =
                    string.Join(
                        ";",
                        models.Select(m => string.Format("{0}x{1}", m.Width, m.Height)));

                return false;
            }

            dimensionsCsv = null;
            return true;
        }
    }
}
