/*
 * Describes explorer settings, mostly read-write tab, pane, recent file and protocol options; as
 * an IPrimitiveSettings it carries the PropertyChanged event, and NivoUrlMain and
 * SuppressStartupPopupNotification can only be read.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IExplorerSettings : IPrimitiveSettings
    {
        int RecentFilesCount { get; set; }
        bool ShowMeasurementsTab { get; set; }
        bool ShowNivoTab { get; set; }
        bool NivoShowBrowser { get; set; }
        string NivoUrlMain { get; }
        bool ShowActiveWindows { get; set; }
        bool LaunchProtocolWithOptions { get; set; }
        bool ShowProtocolEditor { get; set; }
        int RecentFilesWidth { get; set; }
        bool ShouldCreateMultiplexProtocol { get; set; }
        double ExplorerPreviewPaneWidth { get; set; }
        double BrowserPaneWidth { get; set; }
        bool SuppressStartupPopupNotification { get; }
    }
}
