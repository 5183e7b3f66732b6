/*
 * Exposes explorer and Nivo options kept in IPrimitiveStorage, each with a default that is
 * returned when nothing is stored. Per-user options live under the user Explorer location, in a
 * child named after the escaped account name when the current account is authenticated. Nivo
 * options come from the machine location, and the startup notification flag comes from the
 * Explorer location itself. Setters write straight through to storage, and two of them also raise
 * PropertyChanged.
 */
using System;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Configuration
{
    public class ExplorerSettings : RegistrySettingsBase, IExplorerSettings, IPrimitiveSettings
    {
        private readonly IEnvironment environment;
        /// <summary>
        /// Created once, on first use, so the account current at that moment decides where per-user
        /// settings go for this instance's lifetime. A later RegisterAccount does not move them.
        /// </summary>
        private readonly Lazy<IPrimitiveLocation> userLocation;

        /// <summary>
        /// Returned by RecentFilesCount until a value is stored.
        /// </summary>
        private const int DefaultRecentFilesCount = 10;
        private const string RecentFilesCountKey = "RecentFilesCount";
        private const string ShowMeasurementsTabKey = "ShowMeasurementsTab";
        private const string ShowNivoTabKey = "ShowNivoTab";
        private const string ShowBrowserKey = "ShowBrowser";
        private const string UrlMainKey = "UrlMain";
        private const string ShowActiveWindowsKey = "ShowActiveWindows";
        private const string LaunchProtocolWithOptionsKey = "LaunchProtocolWithOptions";
        private const string ShowQuickProtocolEditorKey = "ShowQuickProtocolEditor";
        private const string RecentFilesColumnWidthKey = "RecentFilesColumnWidth";
        private const int DefaultRecentFilesColumnWidth = 220;
        private const string CreateMultiplexProtocolKey = "CreateMultiplexProtocol";
        private const string BrowserPaneWidthKey = "BrowserPaneWidth";
        private const string PreviewPaneWidthKey = "PreviewPaneWidth";
        private const string SuppressStartupPopupNotificationKey = "SuppressStartupPopupNotification";

        public ExplorerSettings(IPrimitiveStorage storage, IEnvironment environment) : base(storage)
        {
            this.environment = environment ?? throw new ArgumentNullException("environment");
            userLocation = new Lazy<IPrimitiveLocation>(CreateUserLocation);
        }

        private IEnvironment Environment
        {
            get { return environment; }
        }

        private IAccount CurrentAccount
        {
            get { return Environment.CurrentAccount; }
        }

        private IPrimitiveLocation ExplorerLocation
        {
            // Not split per account, unlike UserLocation, which is a child of it for authenticated
            // accounts.
            get { return Storage.User.MAD.Explorer; }
        }

        private IPrimitiveLocation NivoLocation
        {
            // Machine location that does not depend on the current account.
            get { return Storage.Machine.MAD.Nivo; }
        }

        private IPrimitiveLocation UserLocation
        {
            get { return userLocation.Value; }
        }

        public int RecentFilesCount
        {
            get { return UserLocation.GetInt(RecentFilesCountKey, DefaultRecentFilesCount); }
            set { UserLocation.SetInt(RecentFilesCountKey, value); }
        }

        public bool ShowMeasurementsTab
        {
            get { return UserLocation.GetBool(ShowMeasurementsTabKey, false); }
            set { UserLocation.SetBool(ShowMeasurementsTabKey, value); }
        }

        public bool ShowNivoTab
        {
            get { return UserLocation.GetBool(ShowNivoTabKey, false); }
            set { UserLocation.SetBool(ShowNivoTabKey, value); }
        }

        public bool NivoShowBrowser
        {
            get { return NivoLocation.GetBool(ShowBrowserKey, false); }
            set { NivoLocation.SetBool(ShowBrowserKey, value); }
        }

        /// <summary>
        /// Read-only here; an empty string is returned when no value is stored.
        /// </summary>
        public string NivoUrlMain
        {
            get { return NivoLocation.GetString(UrlMainKey, ""); }
        }

        public bool ShowActiveWindows
        {
            // Unlike the other flags, this one defaults to true.
            get { return UserLocation.GetBool(ShowActiveWindowsKey, true); }
            set { UserLocation.SetBool(ShowActiveWindowsKey, value); }
        }

        public bool LaunchProtocolWithOptions
        {
            get { return UserLocation.GetBool(LaunchProtocolWithOptionsKey, false); }
            set
            {
                UserLocation.SetBool(LaunchProtocolWithOptionsKey, value);
                // The key string equals the property name, so it also serves as the change
                // notification name.
                RaisePropertyChanged(LaunchProtocolWithOptionsKey);
            }
        }

        public bool ShowProtocolEditor
        {
            get { return UserLocation.GetBool(ShowQuickProtocolEditorKey, false); }
            set
            {
                UserLocation.SetBool(ShowQuickProtocolEditorKey, value);
                // Raised under the property name, which differs from its storage key
                // ShowQuickProtocolEditor.
                RaisePropertyChanged("ShowProtocolEditor");
            }
        }

        public int RecentFilesWidth
        {
            get { return UserLocation.GetInt(RecentFilesColumnWidthKey, DefaultRecentFilesColumnWidth); }
            set { UserLocation.SetInt(RecentFilesColumnWidthKey, value); }
        }

        public bool ShouldCreateMultiplexProtocol
        {
            get { return UserLocation.GetBool(CreateMultiplexProtocolKey, false); }
            set { UserLocation.SetBool(CreateMultiplexProtocolKey, value); }
        }

        public double BrowserPaneWidth
        {
            // Stored as an integer, and the setter truncates, so 250.7 is saved and read back as
            // 250; 0 is returned when nothing is stored.
            get { return UserLocation.GetInt(BrowserPaneWidthKey, 0); }
            set { UserLocation.SetInt(BrowserPaneWidthKey, (int)value); }
        }

        public double ExplorerPreviewPaneWidth
        {
            // Uses the same integer storage and truncation as BrowserPaneWidth.
            get { return UserLocation.GetInt(PreviewPaneWidthKey, 0); }
            set { UserLocation.SetInt(PreviewPaneWidthKey, (int)value); }
        }

        public bool SuppressStartupPopupNotification
        {
            // Read from the Explorer location rather than the per-account one, so the flag does
            // not vary by account; it has no setter.
            get { return ExplorerLocation.GetBool(SuppressStartupPopupNotificationKey, false); }
        }

        private IPrimitiveLocation CreateUserLocation()
        {
            // Anonymous accounts read and write the Explorer location directly.
            if (!CurrentAccount.IsAuthenticated)
            {
                return ExplorerLocation;
            }

            // The account name is escaped with Paths.Escape before it is used as the child
            // location's name.
            return ExplorerLocation[Paths.Escape(CurrentAccount.Name)];
        }
    }
}
