using System.Globalization;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Configuration
{
	/// <summary>
	/// User settings.
	/// </summary>
	public class LocalSettingsProvider : RegistrySettingsBase, ILocalSettingsProvider
	{
		/// <summary>
		/// These strings are the stored value names, so renaming one orphans values already saved
		/// under the old name.
		/// </summary>
		private const string name_AnalysisPreviewPaneWidth = "PreviewPaneWidth";
		private const string name_EventsPanelWidth = "EventsPanelWidth";
		private const string name_ShowEventsPanel = "ShowEventsPanel";
		private const string name_EventsPanelMaximized = "EventPanelMaximized";
		private const string name_Enable3DPlateView = "Enable3DPlateView";
		private const string name_View3DMaxPlateSize = "View3DMaxPlateSize";
		private const string name_View3DMaxRackSize = "View3DMaxRackSize";
		private const string name_SaveToProtocol = "SaveToProtocol";
		private const string name_SaveSampleIDsInProtocol = "SaveSampleIDsInProtocol";
		private const string name_FontName = "FontName";
		private const string name_FontSize = "FontSize";
		private const string name_IgnoredFileModificationDuration = "IgnoredFileModificationDuration";
		private const string name_EnableEventScriptsEditor = "EnableEventScriptsEditor";
		private const string name_ShowDevTools = "ShowDeveloperTools";
		private const string name_CalculateAlwaysEnabled = "CalculateAlwaysEnabled";
		private const string name_CustomButtonTitle = "CustomButtonTitle";
		private const string name_CustomButtonTitleDefaultValue = "Custom";
		private const string name_CustomGroupTitle = "CustomGroupTitle";
		private const string name_CustomGroupTitleDefaultValue = "Custom";
		private const string name_lastSelSelectedScriptFolder = "ScriptEditorLastSelectedAssemblyFolder";
		private const string name_PropertiesPanelWidth = "PropertiesPanelWidth";
		private const string name_FlagsPanelWidth = "FlagsPanelWidth";
		private const string name_NotesPanelHeight = "NotesPanelHeight";
		private const string name_LogsPanelHeight = "LogsPanelHeight";
		private const string name_ShowNotesPanel = "ShowNotesPanel";
		private const string name_ShowLogsPanel = "ShowLogsPanel";
		private const string name_ShowSheetView = "ShowSheetView";
		private const string name_ShowPropertiesPanel = "ShowPropertiesPanel";
		private const string name_ShowFlagsPanel = "ShowFlagsPanel";
		private const string name_PropertiesPanelTransformIsModeCategorized = "PropertiesPanelTransformIsModeCategorized";
		private const string name_PropertyPanelMaximized = "PropertyPanelMaximized";
		private const string name_PreviewPaneHeight = "PreviewPaneHeight";
		private const string name_LastSelectedBrowseFolder = "LastSelectedBrowseFolder";

		private const string name_MeasurementsDecimalSeparator = "MeasurementsDecimalSeparator";

		/// <summary>
		/// Initializes a new instance of the LocalSettingsProvider class.
		/// </summary>
		/// <param name="storage">Underlying storage.</param>
		public LocalSettingsProvider(IPrimitiveStorage storage) : base(storage)
		{
		}

		/// <summary>
		/// Gets a value specifying whether current user is a developer.
		/// </summary>
		public bool IsCurrentUserDeveloper => Analysis.GetBool("ShowDevTools", false);

		/// <summary>
		/// Gets a value specifying whether charts display feature is allowed.
		/// </summary>
		public bool IsChartAllowed => Machine.GetBool("UseAnalysisControls", false);


		#region UI

		/// <summary>
		/// Gets or sets the width of the properties panel.
		/// </summary>
		public double PropertiesPanelWidth
		{
			// Sizes are stored as whole numbers, so the setter truncates fractions: 419.7 is saved
			// as 419 and read back as 419.0.
			get { return Analysis.GetInt(name_PropertiesPanelWidth, 420); }
			set { Analysis.SetInt(name_PropertiesPanelWidth, (int)value); }
		}

		/// <summary>
		/// Gets or sets the width of the events panel.
		/// </summary>
		public double EventsPanelWidth
		{
			get { return Analysis.GetInt(name_EventsPanelWidth, 320); }
			set { Analysis.SetInt(name_EventsPanelWidth, (int)value); }
		}

		/// <summary>
		/// Gets or sets the width of the flags panel.
		/// </summary>
		public double FlagsPanelWidth
		{
			get { return Analysis.GetInt(name_FlagsPanelWidth, 280); }
			set { Analysis.SetInt(name_FlagsPanelWidth, (int)value); }
		}

		/// <summary>
		/// Gets or sets the height of the notes panel.
		/// </summary>
		public double NotesPanelHeight
		{
			get { return Analysis.GetInt(name_NotesPanelHeight, 70); }
			set { Analysis.SetInt(name_NotesPanelHeight, (int)value); }
		}

		/// <summary>
		/// Gets or sets the height of the logs panel.
		/// </summary>
		public double LogsPanelHeight
		{
			get { return Analysis.GetInt(name_LogsPanelHeight, 200); }
			set { Analysis.SetInt(name_LogsPanelHeight, (int)value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to show notes panel.
		/// </summary>
		public bool ShowNotesPanel
		{
			get { return Analysis.GetBool(name_ShowNotesPanel, false); }
			set { Analysis.SetBool(name_ShowNotesPanel, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to show logs panel.
		/// </summary>
		public bool ShowLogsPanel
		{
			get { return Analysis.GetBool(name_ShowLogsPanel, false); }
			set { Analysis.SetBool(name_ShowLogsPanel, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to show sheet view window.
		/// </summary>
		public bool ShowSheetView
		{
			get { return Analysis.GetBool(name_ShowSheetView, true); }
			set { Analysis.SetBool(name_ShowSheetView, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to show protocol properties panel
		/// </summary>
		public bool ShowPropertiesPanel
		{
			get { return Analysis.GetBool(name_ShowPropertiesPanel, false); }
			set { Analysis.SetBool(name_ShowPropertiesPanel, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to show events panel
		/// </summary>
		public bool ShowEventsPanel
		{
			get { return Analysis.GetBool(name_ShowEventsPanel, false); }
			set { Analysis.SetBool(name_ShowEventsPanel, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to show sample flags panel
		/// </summary>
		public bool ShowFlagsPanel
		{
			get { return Analysis.GetBool(name_ShowFlagsPanel, false); }
			set { Analysis.SetBool(name_ShowFlagsPanel, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to show properties categorized
		/// </summary>
		public bool ShowPropertiesCategorized
		{
			get { return Analysis.GetBool(name_PropertiesPanelTransformIsModeCategorized, false); }
			set { Analysis.SetBool(name_PropertiesPanelTransformIsModeCategorized, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to maximize the properties panel
		/// </summary>
		public bool PropertyPanelMaximized
		{
			get { return Analysis.GetBool(name_PropertyPanelMaximized, false); }
			set { Analysis.SetBool(name_PropertyPanelMaximized, value); }
		}


		/// <summary>
		/// Gets or sets a value specifying whether to maximize the events panel
		/// </summary>
		public bool EventPanelMaximized
		{
			get { return Analysis.GetBool(name_EventsPanelMaximized, false); }
			set { Analysis.SetBool(name_EventsPanelMaximized, value); }
		}

		/// <summary>
		/// Gets or sets the width of the analysis preview pane.
		/// </summary>
		public double AnalysisPreviewPaneWidth
		{
			// A default of 0 means no width has been stored yet, so callers must treat 0 as unset
			// rather than as a real size.
			get { return Analysis.GetInt(name_AnalysisPreviewPaneWidth, 0); }
			set { Analysis.SetInt(name_AnalysisPreviewPaneWidth, (int)value); }
		}

		/// <summary>
		/// Gets or sets the height of the analysis preview pane.
		/// </summary>
		public double AnalysisPreviewPaneHeight
		{
			get { return Analysis.GetInt(name_PreviewPaneHeight, 0); }
			set { Analysis.SetInt(name_PreviewPaneHeight, (int)value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to enable 3D plate view.
		/// </summary>
		public bool Enable3DPlateView
		{
			get { return Analysis.GetBool(name_Enable3DPlateView, true); }
			set { Analysis.SetBool(name_Enable3DPlateView, value); }
		}

		/// <summary>
		/// Gets maximum size of the plate when the view can be displayed.
		/// </summary>
		public int View3DMaxPlateSize
		{
			get { return Analysis.GetInt(name_View3DMaxPlateSize, 96); }
			set { Analysis.SetInt(name_View3DMaxPlateSize, value); }
		}

		/// <summary>
		/// Gets maximum size of the rack when the view can be displayed.
		/// </summary>
		public int View3DMaxRackSize
		{
			get { return Analysis.GetInt(name_View3DMaxRackSize, 100); }
			set { Analysis.SetInt(name_View3DMaxRackSize, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to save changes made to analysis data to the protocol.
		/// </summary>
		public bool SaveChangesToProtocol
		{
			// These two options live in the User section, while most panel options live in
			// Analysis.
			get { return User.GetBool(name_SaveToProtocol, true); }
			set { User.SetBool(name_SaveToProtocol, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to save IDs of the samples in the protocol.
		/// </summary>
		public bool SaveSampleIDsToProtocol
		{
			get { return User.GetBool(name_SaveSampleIDsInProtocol, true); }
			set { User.SetBool(name_SaveSampleIDsInProtocol, value); }
		}

		/// <summary>
		/// Gets or sets the report font name.
		/// </summary>
		public string ReportFontName
		{
			// An empty string means no report font has been chosen.
			get { return Report.GetString(name_FontName, ""); }
			set { Report.SetString(name_FontName, value); }
		}

		/// <summary>
		/// Gets or sets the report font size.
		/// </summary>
		public double ReportFontSize
		{
			// The size is stored as invariant text so it reads back the same under any culture:
			// 10.5 is saved as "10.5", never "10,5". Missing or unparsable text gives 10.0.
			get { return ParseDouble(Report.GetString(name_FontSize, ""), 10.0); }
			set { Report.SetString(name_FontSize, NumberToString(value)); }
		}

		/// <summary>
		/// Gets default duration of the file modification that should be ignored when handling instrument output
		/// </summary>
		public int IgnoredFileModificationDuration => Security.GetInt(name_IgnoredFileModificationDuration, 10);

		/// <summary>
		/// Gets or sets the last selected measurements browse folder
		/// </summary>
		public string LastSelectedMeasurementsBrowseFolder
		{
			get { return User.GetString(name_LastSelectedBrowseFolder, ""); }
			set { User.SetString(name_LastSelectedBrowseFolder, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to enable the editor for event workflow.
		/// </summary>
		public bool EnableEventScriptsEditor
		{
			get { return User.GetBool(name_EnableEventScriptsEditor, false); }
			set { User.SetBool(name_EnableEventScriptsEditor, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to show dev tools.
		/// </summary>
		public bool ShowDeveloperTools
		{
			get { return Analysis.GetBool(name_ShowDevTools, false); }
			set { Analysis.SetBool(name_ShowDevTools, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether to always calculate the expressions.
		/// </summary>
		public bool CalculateAlwaysEnabled
		{
			get { return Analysis.GetBool(name_CalculateAlwaysEnabled, false); }
			set { Analysis.SetBool(name_CalculateAlwaysEnabled, value); }
		}

		/// <summary>
		/// Gets title of the custom ribbon button.
		/// </summary>
		public string CustomButtonTitle => Scripting.GetString(name_CustomButtonTitle, name_CustomButtonTitleDefaultValue);

		/// <summary>
		/// Gets title of the custom ribbon group.
		/// </summary>
		public string CustomGroupTitle => Scripting.GetString(name_CustomGroupTitle, name_CustomGroupTitleDefaultValue);

		/// <summary>
		/// Gets or sets the path to the last selected script folder.
		/// </summary>
		public string ScriptEditorLastSelectedAssemblyFolder
		{
			get { return User.GetString(name_lastSelSelectedScriptFolder, ""); }
			set { User.SetString(name_lastSelSelectedScriptFolder, value); }
		}

		/// <summary>
		/// Gets or sets a value specifying whether a comma or a dot should be used as a decimal 
		/// separator when auto-exporting results.
		/// </summary>
		public int MeasurementsDecimalSeparator
		{
			// Stored as a plain int with a default of 0, and no range is enforced here.
			get { return Analysis.GetInt(name_MeasurementsDecimalSeparator, 0); }
			set { Analysis.SetInt(name_MeasurementsDecimalSeparator, value); }
		}

		/// <summary>
		/// Converts a string to a Double using specific format provider.
		/// </summary>
		/// <param name="str">String containg the number.</param>
		/// <param name="defaultValue">Default value to return if parsing was unsuccessful.</param>
		/// <returns>Number as a double.</returns>
		private double ParseDouble(string str, double defaultValue)
		{
			// NumberStyles.Number allows a sign, thousands separators and a decimal point but no
			// exponent, so "1e2" falls back to the default.
			if (!double.TryParse(str, NumberStyles.Number, CultureInfo.InvariantCulture, out var result)) return defaultValue;
			return result;
		}

		/// <summary>
		/// Converts a number to its string representation using specific format provider.
		/// </summary>
		/// <param name="number">Number to convert.</param>
		/// <returns>Number as a string.</returns>
		private string NumberToString(double number)
		{
			return number.ToString(CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
