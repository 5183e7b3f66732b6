/*
 * Per-user desktop settings for panel sizes and visibility, the 3D view, protocol saving, the
 * report font, browse folders, tabs and developer options. PropertyChanged lets listeners track
 * changes.
 */
using System.ComponentModel;

namespace NormeRex.PlugIns.Interfaces
{
    public interface ILocalSettingsProvider
    {
        /// <summary>
        /// Members without a setter, here and below, can only be read through this interface, while
        /// the others can also be written.
        /// </summary>
        bool IsCurrentUserDeveloper { get; }

        bool IsChartAllowed { get; }
		/// <summary>
		/// Panel widths and heights are doubles, and this interface sets no unit for them.
		/// </summary>
		double PropertiesPanelWidth { get; set; }
        double EventsPanelWidth { get; set; }
		double FlagsPanelWidth { get; set; }
        double NotesPanelHeight { get; set; }
        double LogsPanelHeight { get; set; }

        bool ShowNotesPanel { get; set; }
        bool ShowLogsPanel { get; set; }
        bool ShowSheetView { get; set; }

        bool ShowPropertiesPanel { get; set; }
        bool ShowEventsPanel { get; set; }
        bool ShowFlagsPanel { get; set; }

        bool PropertiesPanelTransformIsModeCategorized { get; set; }
        bool PropertyPanelMaximized { get; set; }
        bool EventPanelMaximized { get; set; }

        double AnalysisPreviewPaneWidth { get; set; }
        double AnalysisPreviewPaneHeight { get; set; }
        
        /// <summary>
        /// Settings for the 3D plate view: an on/off flag and two integer size limits.
        /// </summary>
        bool Enable3DPlateView { get; set; }
        int View3DMaxPlateSize { get; set; }
        int View3DMaxRackSize { get; set; }

        bool SaveChangesToProtocol { get; set; }
        bool SaveSampleIDsToProtocol { get; set; }

        string ReportFontName { get; set; }
        double ReportFontSize { get; set; }

        bool ShouldCreateMultiplexProtocol { get; set; }

        /// <summary>
        /// Get-only, and its unit is not given by this interface.
        /// </summary>
        int IgnoredFileModificationDuration { get; }

        string LastSelectedMeasurementsBrowseFolder { get; set; }

        bool EnableEventScriptsEditor { get; set; }
        bool ShowDeveloperTools { get; set; }
        bool CalculateAlwaysEnabled { get; set; }

        string CustomButtonTitle { get; }
        string CustomGroupTitle { get; }
        string ScriptEditorLastSelectedAssemblyFolder { get; set; }

        double ExplorerPreviewPaneWidth { get; set; }
        double BrowserPaneWidth { get; set; }

        bool DisableInternetAccess { get; }
        string NormeRexServiceRoot { get; }

        bool ShowMeasurementsTab { get; set; }
        bool ShowNivoTab { get; set; }
        bool NivoShowBrowser { get; set; }
        string NivoUrlMain { get; }

        bool ShowActiveWindows { get; set; }
        bool LaunchProtocolWithOptions { get; set; }
        bool ShowQuiPE { get; set; }
        bool SuppressStartupPopupNotification { get; }

        /// <summary>
        /// Uses the standard PropertyChangedEventHandler signature, so listeners receive the
        /// changed property's name.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
