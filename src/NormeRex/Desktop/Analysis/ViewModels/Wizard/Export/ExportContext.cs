/*
 * Holds one shared message text for exports that the current settings reject.
 */
namespace NormeRex.Desktop.Analysis.ViewModels.Wizard.Export
{
    public class ExportContext
    {
        public static readonly string InvalidExportSettingsErrorMessage =
            "Data cannot be exported with the current settings.";
    }
}
