/*
 * Publishes macros that describe the current assay package: the protocol name, folder and file
 * path, and the main results name and path. The constructor registers one fixed bundle builder per
 * context type in the base class's map. A context that asks for several types therefore receives
 * every matching bundle. Each macro wraps a lambda that reads the package when it is invoked, so
 * its value follows the package's current state rather than being captured at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Macro.Desktop
{
    public class AssayPackageMacroSource : TypedMacroSourceBase
    {
        const string ProtocolNameKey = "ProtocolName";
        const string ProtocolFolderKey = "ProtocolFolder";
        const string ProtocolFilenameKey = "ProtocolFilename";
        const string ResultsFilenameKey = "ResultsFilename";
        const string ResultsNameKey = "ResultsName";

        private readonly IAssayPackageExports _package;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssayPackageMacroSource"/> class.
        /// </summary>
        /// <param name="log">Reference to the current log object.</param>
        public AssayPackageMacroSource(IAssayPackageExports assayPackageExports, ILog log)
            : base(log)
        {
            // A null package is rejected at construction, so the macro lambdas can call Package
            // without checking it.
            _package = assayPackageExports ?? throw new ArgumentNullException("assayPackageExports");
            // Each assignment replaces any earlier builder for the same key. The iterator methods
            // are passed unevaluated and run only when a bundle enumerates them.
            TypesMap[MacroContextTypes.ProtocolName] = GetFixed(ProtocolNameMacros());
            TypesMap[MacroContextTypes.ProtocolPackage] = GetFixed(ProtocolFolderMacros());
            TypesMap[MacroContextTypes.ProtocolPackagePath] = GetFixed(ProtocolPackageMacros());
            TypesMap[MacroContextTypes.ResultsPackage] = GetFixed(ResultsPackageMacros());
            TypesMap[MacroContextTypes.ResultsPackagePath] = GetFixed(ResultsPackagePathMacros());
        }

        private IAssayPackageExports Package => _package;

        private IEnumerable<IMacro> ProtocolNameMacros()
        {
            // The name comes straight from the package, and no extension stripping happens here.
            yield return new EvaluatedMacro(ProtocolNameKey, "Current protocol file name without extension.", () => Package.GetProtocolName());
        }

        private IEnumerable<IMacro> ProtocolFolderMacros()
        {
            // Derives the folder from the full protocol path, e.g. C:\Runs\plate1.prot gives
            // C:\Runs, and a null path yields null.
            yield return new EvaluatedMacro(ProtocolFolderKey, "Full path to protocol file folder", () => Path.GetDirectoryName(Package.GetProtocolFileName()));
        }

        private IEnumerable<IMacro> ProtocolPackageMacros()
        {
            yield return new EvaluatedMacro(ProtocolFilenameKey, "Full path to protocol file (including folder and extension)", () => Package.GetProtocolFileName());
        }

        private IEnumerable<IMacro> ResultsPackageMacros()
        {
            yield return new EvaluatedMacro(ResultsNameKey, "Main results filename (excluding folder and extension)", () => Package.MainResultsFilename);
        }

        private IEnumerable<IMacro> ResultsPackagePathMacros()
        {
            yield return new EvaluatedMacro(ResultsFilenameKey, "Main results filename (including folder and extension)", () => Package.MainResultsPath);
        }

        private const string CalculationVersionKey = "CalculationVersion";
        private const string CalculationVersionDescription = "Calculation Version Number associated with the report";
    }
}
