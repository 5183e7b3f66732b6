/*
 * Signature for a callback that exports using a completeness flag, file path and export format.
 */
namespace NormeRex.Security.Common.UI.ViewModels
{
    public delegate void Exporter(bool completeLog, string filePath, NormeRex.Security.Common.Export.ExportFormatType type);
}
