using System;

namespace NormeRex.Desktop.Shared
{
	/// <summary>
	/// Each setting falls back to the default given to GetRegistryValueEx when the value is
	/// missing. Most are per-user under HKEY_CURRENT_USER. IsChartAllowed and
	/// IgnoredFileModificationDuration come from HKEY_LOCAL_MACHINE and have no setter.
	/// </summary>
	public static class LocalSettingsProvider
	{
		/// <summary>
		/// Registry key names are case-insensitive, so "SOFTWARE" here and "Software" below name
		/// the same parent key.
		/// </summary>
		private static readonly string ClientRebrandingRegistryPath =
			@"HKEY_CURRENT_USER\SOFTWARE\NormeRex\NormeRex Desktop";

		private static readonly string ExplorerRegistryPath =
			@"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\Explorer";

		private static readonly string AnalysisRegistryPath =
			@"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\Analysis";

		private const string View3dPlateViewValueName = "Enable3DPlateView";
		private const string View3dMaxPlateSizeValueName = "View3DMaxPlateSize";
		private const string View3dMaxRackSizeValueName = "View3DMaxRackSize";
		private const string SaveToProtocolValueName = "SaveToProtocol";
		private const string CreateMultiplexProtocolValueName = "CreateMultiplexProtocol";
		private const string IgnoredFileModificationDurationValueName = "IgnoredFileModificationDuration";
		
		/// <summary>
		/// Check whether current user has Developer flag enabled
		/// </summary>
		public static bool IsCurrentUserDeveloper
		{
			get
			{
				// Only an int equal to 1 counts. Any other value or type, such as the string "1"
				// or 2, reads as false.
				return NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "ShowDevTools", 0) as int? == 1;
			}
		}

		/// <summary>
		/// Returns whether analysis controls are enabled on this instance
		/// </summary>
		public static bool IsChartAllowed
		{
			get
			{
				var obj = NormeRex.Common.RegistryHelper.GetRegistryValueEx(@"HKEY_LOCAL_MACHINE\SOFTWARE\NormeRex\NormeRex Desktop", "UseAnalysisControls", 0);
				// Any positive value enables the charts. A value that Convert.ToInt32 cannot parse
				// throws here.
				return obj != null && Convert.ToInt32(obj) > 0;
			}
		}

		/// <summary>
		/// Gets or sets properties panel width
		/// </summary>
		public static double PropertiesPanelWidth
		{
			get
			{
				return Convert.ToDouble(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "PropertiesPanelWidth", 420));
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "PropertiesPanelWidth", value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Gets or sets flags panel width
		/// </summary>
		public static double FlagsPanelWidth
		{
			get
			{
				return Convert.ToDouble(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "FlagsPanelWidth", 280));
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "FlagsPanelWidth", value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Gets or sets notes panel height
		/// </summary>
		public static double NotesPanelHeight
		{
			get
			{
				return Convert.ToDouble(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "NotesPanelHeight", 70));
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "NotesPanelHeight", value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Gets or sets logs panel height
		/// </summary>
		public static double LogsPanelHeight
		{
			get
			{
				return Convert.ToDouble(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "LogsPanelHeight", 200));
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "LogsPanelHeight", value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Gets or sets notes panel visibility
		/// </summary>
		public static bool ShowNotesPanel
		{
			// Any non-zero value reads as visible. The setter always writes 1 or 0.
			get { return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "ShowNotesPanel", 0)) != 0; }
			set { NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "ShowNotesPanel", value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord); }
		}
		
		/// <summary>
		/// Gets or sets logs panel visibility
		/// </summary>
		public static bool ShowLogsPanel
		{
			get { return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "ShowLogsPanel", 0)) != 0; }
			set { NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "ShowLogsPanel", value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord); }
		}

        /// <summary>
        /// Gets or sets sheet view visibility
        /// </summary>
        public static bool ShowSheetView
        {
            // The sheet view is visible by default, unlike the other panels, which start hidden.
            get { return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "ShowSheetView", 1)) != 0; }
            set { NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "ShowSheetView", value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord); }
        }
		
		/// <summary>
		/// Gets or sets properties panel visibility
		/// </summary>
		public static bool ShowPropertiesPanel
		{
			get { return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "ShowPropertiesPanel", 0)) != 0; }
			set { NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "ShowPropertiesPanel", value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord); }
		}

		/// <summary>
		/// Gets or sets flags panel visibility
		/// </summary>
		public static bool ShowFlagsPanel
		{
			get { return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "ShowFlagsPanel", 0)) != 0; }
			set { NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "ShowFlagsPanel", value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord); }
		}

		/// <summary>
		/// Gets or sets whether properties panel transform mode is categorized
		/// </summary>
		public static bool PropertiesPanelTransformIsModeCategorized
		{
			get { return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "PropertiesPanelTransformIsModeCategorized", 0)) != 0; }
			set { NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "PropertiesPanelTransformIsModeCategorized", value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord); }
		}

		/// <summary>
		/// Gets or sets whether properties panel is maximized
		/// </summary>
		public static bool PropertyPanelMaximized
		{
			get { return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "PropertyPanelMaximized", 0)) != 0; }
			set { NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "PropertyPanelMaximized", value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord); }
		}

		/// <summary>
		/// Gets or sets preview pane width
		/// </summary>
		public static double PreviewPaneWidth
		{
			get
			{
				return Convert.ToDouble(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "PreviewPaneWidth", 0));
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "PreviewPaneWidth", value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Gets or sets preview pane height
		/// </summary>
		public static double PreviewPaneHeight
		{
			get
			{
				return Convert.ToDouble(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, "PreviewPaneHeight", 0));
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, "PreviewPaneHeight", value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Determine if 3D Plate/Rack image should be shown
		/// </summary>
		public static bool Enable3DPlateView
		{
			get
			{
				// On by default. Only a stored 0 turns the 3D view off.
				return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, View3dPlateViewValueName, 1)) != 0;
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, View3dPlateViewValueName, value?1:0, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

        /// <summary>
        /// MAMDesk-50 Restrict max image size
        /// Max Plate size is applied to number of wells for setting 3D Plate images
        /// </summary>
        public static int View3DMaxPlateSize
		{
			get
			{
				return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, View3dMaxPlateSizeValueName, 96));
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, View3dMaxPlateSizeValueName, value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

        /// <summary>
        /// MAMDesk-50 Restrict max image size
        /// Max Rack size is applied to number of tubes for setting 3D Rack images
        /// </summary>
        public static int View3DMaxRackSize
		{
			get
			{
				return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(AnalysisRegistryPath, View3dMaxRackSizeValueName, 100));
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(AnalysisRegistryPath, View3dMaxRackSizeValueName, value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// option to save the changes to protocol
		/// </summary>
		public static bool SaveChangesToProtocol
		{
			get
			{
				// Uses > 0 rather than != 0, so a negative value reads as false. On by default,
				// and kept at the product root key rather than under Analysis.
				return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(ClientRebrandingRegistryPath, SaveToProtocolValueName, 1)) > 0;
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(ClientRebrandingRegistryPath, SaveToProtocolValueName, value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		public static bool ShouldCreateMultiplexProtocol
		{
			get
			{
				// Kept under the Explorer key and off by default. A negative value reads as false.
				return Convert.ToInt32(NormeRex.Common.RegistryHelper.GetRegistryValueEx(ExplorerRegistryPath, CreateMultiplexProtocolValueName, 0)) > 0;
			}
			set
			{
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(ExplorerRegistryPath, CreateMultiplexProtocolValueName, value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Value in seconds, machine-wide and read-only here.
		/// </summary>
		public static int IgnoredFileModificationDuration
		{
			get
			{
				var ignoreFileModifiedPeriod = NormeRex.Common.RegistryHelper.GetRegistryValueEx(
						@"HKEY_LOCAL_MACHINE\Software\NormeRex\NormeRex Desktop\Security",
						IgnoredFileModificationDurationValueName,
						10);   // in seconds, third party application may take more than 3s to complete file-changes operation (copy paste). trying to avoid possible conflicts with other application by increasing the value
				return Convert.ToInt32(ignoreFileModifiedPeriod);
			}
		}

		public static string LastSelectedMeasurementsBrowseFolder
		{
			get
			{
				// A missing value falls back to the configured measurements folder, and null
				// becomes "". Trailing backslashes are trimmed, so "C:\Data\" reads as "C:\Data".
				var path = (NormeRex.Common.RegistryHelper.GetRegistryValueEx(ClientRebrandingRegistryPath, "LastSelectedBrowseFolder", NormeRex.Common.Desktop.Configuration.AdminData.MeasurementsFolderPath) ?? "").ToString();
				return path.TrimEnd('\\');
			}

			set
			{
				// Stored as given. Trimming happens only on read.
				NormeRex.Common.RegistryHelper.SetRegistryValueEx(ClientRebrandingRegistryPath, "LastSelectedBrowseFolder", value, Microsoft.Win32.RegistryValueKind.String);
			}
		}
	}
}
