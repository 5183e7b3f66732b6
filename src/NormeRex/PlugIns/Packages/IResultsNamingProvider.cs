using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Packages
{
    /// <summary>
    /// Provides results naming service
    /// </summary>
    public interface IResultsNamingProvider
    {
        /// <summary>
        /// Generates full file path for results that will produced by analysis
        /// </summary>
        /// <param name="extension">extension that will be used for new file</param>
        /// <param name="ignoreResultsNamingErrors">if true - default naming will be used for any error; if false - exception will raised for errors in file naming settings</param>
        string EvaluateResultsPath(string extension, bool ignoreResultsNamingErrors = false);

        /// <summary>
        /// Reads the results file naming settings as a FilePath.
        /// </summary>
        FilePath ParseNamingSettings();

        /// <summary>
        /// Returns the existing naming config, or creates one. The flag is passed on as in
        /// EvaluateResultsPath, so naming errors can fall back to the defaults.
        /// </summary>
        FilePath GetOrCreateResultsNamingConfig(bool ignoreResultsNamingErrors = false);
    }
}
