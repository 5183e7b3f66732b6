/*
 * Runs data imports through pluggable import methods from a provider, making each attempt inside a
 * temporary AppDomain that is unloaded afterwards. Initialize must be called first to load the
 * method list. Import writes text content to a temp file and routes it through ImportFromFile, and
 * every public file entry point funnels into import. That method tries a requested method and, if
 * allowed, falls back to the priority-ordered list. Metadata extraction separately reads named
 * cells from each file, optionally after converting the files with parse settings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NormeRex.Data.Persistence.ImportCells;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods;
using NormeRex.ReportXmlConversion.Helpers;

namespace NormeRex.Common.Desktop
{
    public static class ImportManager
    {
        /// <summary>
        /// Stays null until Initialize runs; ImportInvoker uses it to resolve each method
        /// reference.
        /// </summary>
        private static IImportMethodProvider _provider = null;

        private static readonly List<ImportMethodRef> _importMethods = new List<ImportMethodRef>();

        /// <summary>
        /// Fallback-flagged methods are left out. Highest Priority comes first, and ties are
        /// ordered by Method, so priorities 5, 5 and 2 give the two 5s sorted by Method, then the
        /// 2.
        /// </summary>
        private static IEnumerable<ImportMethodRef> orderedImportMethods
        {
            get
            {
                return _importMethods.Where(method=>!method.IsFallback).OrderByDescending(method => method.Priority).ThenBy(method => method.Method);
            }
        }

        public static void Initialize(IImportMethodProvider provider)
        {
            // Clearing first makes Initialize repeatable. With a null provider the list stays
            // empty, so import returns "No import methods were found.".
            _importMethods.Clear();
            _provider = provider;
            if (_provider != null)
                _importMethods.AddRange(_provider.GetImportMethods());
        }

        public static ImportResult<double> Import(string content, ImportContext context)
        {
            // An empty path means generateSrcFile caught a write failure and logged it.
            string path = generateSrcFile(content);
            if (string.IsNullOrEmpty(path))
                return new ImportResult<double>("Import failed. Failed to generate temp file for import content.");

            var result = ImportFromFile(path, context);

            // The temp file is removed whether or not the import succeeded.
            if (File.Exists(path))
                File.Delete(path);

            return result;
        }

        public static ImportResult<double> ImportFromFile(string fullPath, ImportContext context, ImportMethod? method = null, bool tryAllOnError = false)
        {
            return import(new ImportSource(fullPath), context, method, tryAllOnError);
        }

        public static ImportResult<double> ImportFromFiles(IEnumerable<string> files, ImportContext context, ImportMethod? method = null)
        {
            return import(new ImportSource(files), context, method, false);
        }

        private static ImportResult<double> import(ImportSource source, ImportContext context, ImportMethod? method, bool tryAllOnError)
        {
            // This message is returned unchanged when no methods are loaded, or when a requested
            // method is not in the list and fallback is not allowed.
            var result = new ImportResult<double>("No import methods were found.");
            if (_importMethods.Count == 0)
                return result;

            bool retry;
            if (method.HasValue)
            {
                var importMethod = _importMethods.FirstOrDefault(m => m.Method == method.Value);
                if (importMethod != null)
                {
                    // The retry flag is ignored here; only the fallback loop uses it.
                    result = tryImportWithMethod(importMethod, source, context, out retry);
                    if (result.Success)
                        return result;
                }
            }

            // Fallback runs when no method was requested, or when the requested one failed and
            // tryAllOnError is set. The requested method can appear in this loop again.
            if (!method.HasValue || tryAllOnError)
            {
                foreach (var importMethod in orderedImportMethods)
                {
                    result = tryImportWithMethod(importMethod, source, context, out retry);
                    if (result.Success)
                        break;

                    // retry is false only after one of the recognised exceptions in
                    // tryImportWithMethod. Ordinary failed results and unexpected exceptions let
                    // the next method be tried.
                    if (!retry)
                        break;
                }
            }

            return result;
        }

        public static IEnumerable<MetaData> ImportMetaDataFromFile(string fullPath, ImportMeta[] meta, ImportParseSettings parseSettings)
        {
            return importMetaDataFromFiles(new[] {fullPath}, meta, parseSettings, false);
        }

        public static IEnumerable<MetaData> ImportMetaDataFromFiles(IEnumerable<string> files, ImportMeta[] meta, ImportParseSettings parseSettings)
        {
            return importMetaDataFromFiles(files, meta, parseSettings, true);
        }

        private static IEnumerable<MetaData> importMetaDataFromFiles(IEnumerable<string> files, ImportMeta[] meta, ImportParseSettings parseSettings, bool multi)
        {
            // Copied to a list because Convert may hand back a different set of paths through its
            // out parameter.
            var paths = files.ToList();

            // The converted paths replace the originals and are deleted at the end.
            if (parseSettings != null)
                ParseCellsConverter.Convert(paths, parseSettings, out paths);

            // Several files get prefixes "Plate 1", "Plate 2" and so on. A single file gets an
            // empty prefix.
            string nameFormat = multi ? "Plate {0}" : "";
            int i = 1;
            foreach (var path in paths)
            {
                // getCellValue receives the file path itself, not the file's text.
                string content = path;
                string namePrefix = string.Format(nameFormat, i);
                i++;
                foreach (var item in meta)
                {
                    // Spaces are stripped, so "Plate 1" plus "Sample ID" becomes "Plate1SampleID".
                    string name = Regex.Replace(namePrefix + item.Name, " ", "");
                    string value = getCellValue(content, item.Selection);
                    yield return MetaDataHelper.AppendNamePrefix(new MetaData(item.Name, name.Replace(" ", ""), value), namePrefix);
                }
            }

            // This is an iterator, so the cleanup runs only if the caller enumerates to the end.
            if (parseSettings != null)
            {
                foreach (var path in paths)
                {
                    // Deletion errors are swallowed so that a locked file does not abort the
                    // enumeration.
                    try { File.Delete(path); }
                    catch (Exception) { }
                }
            }
        }

        private static string getCellValue(string content, string cellName)
        {
            // Takes the first value returned for the selection, or null if there is none.
            return content.ImportCellsAsString(cellName).FirstOrDefault();
        }

        private static ImportResult<double> tryImportWithMethod(ImportMethodRef method, ImportSource source, ImportContext context, out bool exceptionOccurred)
        {
            // Starts true and stays true for any returned result, including failed ones, and for
            // unexpected exceptions. Only the recognised exceptions below clear it, which stops
            // the fallback loop.
            exceptionOccurred = true;
            AppDomain domain = null;
            try
            {
                Logger.Write.Debug("Creating a separate domain for importing...");
                // The new domain reuses the current evidence and setup so the invoker's assembly
                // can be loaded there. The finally block unloads it on every path.
                domain = AppDomain.CreateDomain("ImportDomain", AppDomain.CurrentDomain.Evidence, AppDomain.CurrentDomain.SetupInformation);
                var type = typeof(ImportInvoker);
                // Returns a proxy, so Invoke executes inside the import domain.
                ImportInvoker invoker = (ImportInvoker)domain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);
                var result = invoker.Invoke(_provider, method, source, context);
                Logger.Write.Debug(string.Format("{0} Import completed. Is success: {1}. Error message: {2}", method.TypeName, result.Success, result.ErrorMessage));
                return result;
            }
            catch (CustomImportMessageException e)
            {
                // These exceptions carry messages meant for the user, so trying other methods
                // would only replace them.
                exceptionOccurred = false;
                return new CustomImportMessageResult<double>(e.Message);
            }
            catch (DimensionsNotRecognizedException e)
            {
                exceptionOccurred = false;
                // Records which method asked for dimensions, so a caller can retry that method.
                return new DimensionsRequiredImportResult<double>(e.Message, method.Method);
            }
            catch (RequiredComponentMissingException e)
            {
                Logger.Write.Error("MIS import failed due to missing COM assemblies.", e);
                exceptionOccurred = false;
                return new MisInvalidConfigurationImportResult<double>("NormeRex Desktop was installed with a WorkOut Side-By-Side installation, however, WorkOut has since been removed. Please re-install NormeRex Desktop to restore removed functionality and try again.");
            }
            catch (AccessViolationException e)
            {
                Logger.Write.Error("MIS import failed due to COM assemblies version issue.", e);
                exceptionOccurred = false;
                return new MisInvalidConfigurationImportResult<double>("An older version of WorkOut has been installed which has replaced a shared component (MImports) with an incompatible version. To resolve this, please re-install NormeRex Desktop to update this shared component and then try again.");
            }
            catch (Exception e)
            {
                Logger.Write.Error("Import method " + method.Method + " failed to import data.", e);
                // Only the exception message is kept in the result; the full exception is logged.
                return new ImportResult<double>(e.Message);
            }
            finally
            {
                if (domain != null)
                {
                    AppDomain.Unload(domain);
                    Logger.Write.Debug("Import domain unloaded.");
                }
            }
        }

        /// <summary>
        /// Created only in the import domain; the main domain talks to it through a proxy.
        /// </summary>
        internal class ImportInvoker : MarshalByRefObject //must inherit from MarshalByRefObject to call methods in another AppDomain
        {
            public ImportResult<double> Invoke(IImportMethodProvider provider, ImportMethodRef methodRef, ImportSource source, ImportContext context)
            {
                var method = provider.GetImportMethod(methodRef);
                // A single source goes through Import, and several files go through
                // ImportMultipleFiles.
                return source.IsSingle
                    ? method.Import(source.FilePath, context)
                    : method.ImportMultipleFiles(source.FilePaths, context);
            }
        }

        private static string generateSrcFile(string importContent)
        {
            try
            {
                // Written with a .txt extension. The caller deletes the file after importing.
                string tempPath = FilePathHelper.Instance.GenerateTemporaryFilePath(".txt", "RawData");
                File.WriteAllText(tempPath, importContent);
                return tempPath;
            }
            catch (Exception e)
            {
                Logger.Write.Error("Failed to generate temp file for import content.", e);
                // An empty string signals failure to Import instead of throwing.
                return string.Empty;
            }
        }
    }
}
