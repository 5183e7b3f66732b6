/*
 * Provides a static message text for export settings that cannot be used; instances hold no state.
 */
namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class ExportContext
    {
        public static readonly string InvalidExportSettingsErrorMessage = "Data cannot be exported with the current settings.";

        public ExportContext()
        {
        }
    }
}
