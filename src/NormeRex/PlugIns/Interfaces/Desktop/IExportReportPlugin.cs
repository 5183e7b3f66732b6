/*
 * Plug-in contract that turns export data holding report and output paths into export results.
 */
namespace NormeRex.PlugIns.Interfaces.Desktop
{
    public interface IExportReportPlugin
    {
		ExportReportResults Export(IExportReportData exportData);
    }
}
