/*
 * Exposes, read-only, the folder paths for reports and for results.
 */
namespace NormeRex.PlugIns.Interfaces.Desktop
{
    public interface IAdminData
    {
        string ReportsFolderPath { get; }
        string ResultsFolderPath { get; }
    }
}
