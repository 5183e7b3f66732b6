/*
 * Exposes settings and binding as XML strings and a results matrix number, and applies settings
 * passed in as a string.
 */
namespace NormeRex.PlugIns.Interfaces.Desktop
{
    public interface IExportReportSettings
    {
        string SettingsXml { get; }
        string BindingXml { get; }
        int ResultsMatrix { get; set; }

        void ApplySettings(string settings);
    }
}
