/*
 * Describes local settings: panel sizes and visibility, preview pane size, 3D view limits,
 * protocol saving choices, report font, and developer and script editor options. Since it derives
 * from IPrimitiveSettings, callers can subscribe to PropertyChanged. Most members can be read and
 * written; IsCurrentUserDeveloper, IsChartAllowed, IgnoredFileModificationDuration,
 * CustomButtonTitle and CustomGroupTitle can only be read.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface ILocalSettingsProvider : IPrimitiveSettings
    {
        bool IsCurrentUserDeveloper { get; }
        bool IsChartAllowed { get; }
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
        bool ShowPropertiesCategorized { get; set; }
        bool PropertyPanelMaximized { get; set; }
        bool EventPanelMaximized { get; set; }
        double AnalysisPreviewPaneWidth { get; set; }
        double AnalysisPreviewPaneHeight { get; set; }
        bool Enable3DPlateView { get; set; }
        /// <summary>
        /// The plate and rack size limits are plain ints, and this contract sets no range for them.
        /// </summary>
        int View3DMaxPlateSize { get; set; }
        int View3DMaxRackSize { get; set; }
        bool SaveChangesToProtocol { get; set; }
        bool SaveSampleIDsToProtocol { get; set; }
        string ReportFontName { get; set; }
        double ReportFontSize { get; set; }
        int IgnoredFileModificationDuration { get; }
        string LastSelectedMeasurementsBrowseFolder { get; set; }
        bool EnableEventScriptsEditor { get; set; }
        bool ShowDeveloperTools { get; set; }
        bool CalculateAlwaysEnabled { get; set; }
        string CustomButtonTitle { get; }
        string CustomGroupTitle { get; }
        string ScriptEditorLastSelectedAssemblyFolder { get; set; }
        int MeasurementsDecimalSeparator { get; set; }
    }
}
