namespace NormeRex.Desktop.Analysis.Package
{
    public interface IAssayPackageOperations
    {
        /// <summary>
        /// Writes the content to the target path inside the package, replacing any existing content
        /// there.
        /// </summary>
        void AddOrUpdateProtocolContent(string targetFilePath, string content);
        void DeleteProtocolContent(string targetFilePath);

        /// <summary>
        /// Calculates the name of the file where the results should be stored.
        /// </summary>
        /// <param name="ignoreResultsNamingErrors">by default naming errors cause exceptions,
        /// this flag suppresses exceptions and forces to return a name based on given rules</param>
        /// <returns>Path of analysis results</returns>
        string GetResultsFilePath(bool ignoreResultsNamingErrors = false);
    }
}
