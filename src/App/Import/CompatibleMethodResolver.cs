/*
 * Picks the single custom import method that accepts every given file. ResolveBest takes the
 * methods named by the context's Implementation setting, or all methods when that setting is null
 * or empty, turns each into a CompatibilityResult, then decides by the number of matches.
 * Exceptions from a check become results, except CustomImportMessageException, which escapes to
 * the caller.
 */
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Import.Exceptions;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Import
{
    class CompatibleMethodResolver
    {
        private readonly IImportContext context;
        private readonly IImportFile[] files;
        private readonly ICustomImportMethodCollection collection;

        public CompatibleMethodResolver(IImportContext context, ICustomImportMethodCollection collection, params IImportFile[] files)
        {
            this.context = context;
            this.collection = collection;
            this.files = files;
        }

        private IImportContext Context => context;
        private IImportFile[] Files => files;
        private ICustomImportMethodCollection Collection => collection;
        private ILog Log => Context.Log;

        public CompatibilityResult ResolveBest()
        {
            // ToList consumes the enumeration once, so every candidate is created, checked and
            // logged before counting, and the filter below does not repeat the checks.
            var match = CreateCompatibleImportMethodInfos().ToList();
            var found = match.Where(c => c.IsCompatible).ToList();

            switch (found.Count)
            {
                case 0:
                    // With no match, the first recorded measurement mismatch in collection order
                    // is rethrown; only when none was recorded does the caller get Failure.
                    var error = match.FirstOrDefault(c => c.Exception != null);
                    if (error != null) throw error.Exception;
                    return CompatibilityResult.Failure();

                case 1:
                    return found[0];

                default:
                    // Two or more matches are an error: each matching method is reported with its
                    // key, rack flag and name, so three matches give three entries.
                    var scriptData = found.Select(c => new ImportScriptData(c.Method.Key, c.IsRack, ImportMethod.Custom, c.Name)).ToArray();
                    throw new AmbiguousImportScriptException("", scriptData);
            }
        }

        private IEnumerable<CompatibilityResult> CreateCompatibleImportMethodInfos()
            => FindImportMethodByNameOrAll(Context.Settings?.Implementation)
              .Select(CreateCompatibleImportMethodInfo);

        private IEnumerable<ICustomImportMethodRef> FindImportMethodByNameOrAll(string importMethodName)
            => !string.IsNullOrEmpty(importMethodName) 
              ? Collection.Find(importMethodName)
              : Collection.Enumerate();

        private CompatibilityResult CreateCompatibleImportMethodInfo(ICustomImportMethodRef methodRef)
        {
            try
            {
                Log.Debug($"Getting import method from `{methodRef}`.");

                var success = CheckCompatibility(methodRef, out string name);
                Log.Debug($"{nameof(CheckCompatibility)}: {success}");
                return success 
                  ? CompatibilityResult.Success(name, methodRef, Context.Measurements.IsRack)
                  : CompatibilityResult.Failure();
            }
            catch(CustomImportMessageException)
            {
                throw;
            }
            catch(MeasurementsIncompatibleException e)
            {
                return CompatibilityResult.FromException(e);
            }
            catch(Exception e)
            {
                Log.Error("Compatibility validation has failed for `" + methodRef.Key + "`.", e);
                return CompatibilityResult.Failure();
            }
        }

        private bool CheckCompatibility(ICustomImportMethodRef methodRef, out string name)
        {
            name = null;

            // A null from Create counts as incompatible, and name stays null.
            var method = Collection.Create(methodRef);
            if (method == null)
                return false;

            name = method.Name;
            // All stops at the first file the method rejects; with no files at all it returns
            // true, so every created method matches.
            return Files.All(c => method.CheckCompatibility(c, Context));
        }
    }
}
