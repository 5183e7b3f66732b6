/*
 * Reads and writes analysis launch parameters, with a raw string array view and a separate backup
 * copy.
 */
using NormeRex.PlugIns.Packages;

namespace NormeRex.PlugIns.Packages
{
    public interface IAutoCommandsGateway
    {
        string[] GetRaw();

        AnalysisLaunchParameters Get();

        AnalysisLaunchParameters GetBackup();

        void Set(AnalysisLaunchParameters parameters);

        void SetBackup(AnalysisLaunchParameters parameters);
    }
}
