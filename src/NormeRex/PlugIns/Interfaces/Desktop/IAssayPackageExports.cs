using System.Collections.Generic;

namespace NormeRex.PlugIns.Interfaces.Desktop
{
    /// <summary>
    /// This interface can help to create assay package.
    /// </summary>
    public interface IAssayPackageExports
    {
        /// <summary>
        /// Preferred protocol file name (without extension)  
        /// </summary>
        /// <returns></returns>
        string GetProtocolFileNameBase();

        /// <summary>
        /// Preferred protocol file name (with .subdata extension)
        /// </summary>
        /// <returns></returns>
        string GetProtocolFileName();

        /// <summary>
        /// Preferred results file name (without extension)  
        /// </summary>
        /// <returns></returns>
        string GetResultsFileNameBase();

        /// <summary>
        /// Preferred results file name (with .subdata extension)
        /// </summary>
        /// <returns></returns>
        string GetResultsFileName();

        /// <summary>
        /// Returns NormeRex Desktop version, consumable by AssayPackages, same as %MADesktopVersion%
        /// </summary>
        /// <returns></returns>
        string GetNormeRexDesktopVersion();

        /// <summary>
        /// Returns preferred next calculated version number, consumable by AssayPackages, same as %Version%
        /// </summary>
        /// <returns></returns>
        string GetNextCalculatedVersionNumber();

        /// <summary>
        /// Returns list of full file paths configurations to apply with -f switch.
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetFilePathConfigPaths();

        /// <summary>
        /// Returns list of full file paths configurations to apply with -e switch.
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetResultsExportConfigPaths();

        /// <summary>
        /// Current protocol file name without extension.
        /// </summary>
        string GetProtocolName();

        /// <summary>
        /// Main results file name (excluding folder and extension).
        /// </summary>
        string MainResultsFilename { get; }

        /// <summary>
        /// Main results file name (including folder and extension).
        /// </summary>
        string MainResultsPath { get; }
    }
}
