/*
 * Builds a polling snippet string from folder, subfolder flag, filter, protocol, executable path,
 * exit flag and extra parameters.
 */
namespace NormeRex.PlugIns.Interfaces.Desktop
{
    public interface IAnalysisPollingConfigurator
    {
        string GetAnalysisPollingSnippet(string pollingFolderPath, bool isIncludeSubFolders, string filter, string protocolFilePath, string analysisExePath, bool exit, string additionalParameters);
    }
}
