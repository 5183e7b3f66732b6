/*
 * Serves as the base for the security setup wizard steps. It resolves the shared services from the
 * dependency container once, in its constructor, and exposes them to derived steps through
 * protected read-only properties. Configuration is read through Context each time it is accessed.
 * A step therefore works on whatever configuration object the context holds at that moment.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Security.Configuration;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Notifications;

namespace SecuritySetup
{
    internal abstract class ConfigurationStepViewModelBase : WizardStepViewModelBase
    {
        private readonly SecurityConfigurationState _context;
        private readonly IAssayData _normeRex;
        private readonly IFileSystem _fileSystem;
        private readonly IProtectedFolder _localSettings;
        private readonly ILicenseFeatures _licenseFeatures;
        private readonly IConfigurationBackup _backup;
        private readonly ConfigurationFilesReader _reader;
        private readonly ISystemFileDialog _fileDialog;
        private readonly INotificationService _popupNotificationService;
        private readonly IMessageBoxManager _messageBoxManager;

        /// <summary>
        /// Runs before the body of a derived constructor, so derived constructors can already use
        /// these properties. ApplyConfigurationStepViewModel relies on this for
        /// ConfigurationBackup, Configuration and Context.
        /// </summary>
        protected ConfigurationStepViewModelBase(IDependencyContainer container)
            : base(container)
        {
            _context = Container.Resolve<SecurityConfigurationState>();
            _normeRex = Container.Resolve<IAssayData>();
            _fileSystem = Container.Resolve<IFileSystem>();
            _localSettings = Container.Resolve<IProtectedFolder>();
            _licenseFeatures = Container.Resolve<ILicenseFeatures>();
            _backup = Container.Resolve<IConfigurationBackup>();
            _reader = Container.Resolve<ConfigurationFilesReader>();
            _popupNotificationService = Container.Resolve<INotificationService>();
            _messageBoxManager = Container.Resolve<IMessageBoxManager>();
            _fileDialog = Container.Resolve<ISystemFileDialog>();
        }

        protected SecurityConfigurationState Context => _context;

        /// <summary>
        /// Not cached. If the context's Configuration is replaced, the new object is returned.
        /// </summary>
        protected SecurityConfiguration Configuration => Context.Configuration;

        protected IAssayData AssayData => _normeRex;

        protected IFileSystem FileSystem => _fileSystem;

        protected IProtectedFolder ProtectedFolder => _localSettings;

        protected ILicenseFeatures LicenseFeatures => _licenseFeatures;

        protected IConfigurationBackup ConfigurationBackup => _backup;

        protected ConfigurationFilesReader ConfigurationReader => _reader;

        protected ISystemFileDialog FileDialog => _fileDialog;

        protected INotificationService PopupNotificationService => _popupNotificationService;

        protected IMessageBoxManager MessageBoxManager => _messageBoxManager;

        #region Protected Methods

        /// <summary>
        /// Returns null in two cases: when no IMainWindow is registered, or when the registered
        /// instance is not a WPF Window. Callers must handle null.
        /// </summary>
        protected System.Windows.Window FindMainWindow()
        {
            if (!Container.IsRegistered<IMainWindow>()) return null;
            return Container.Resolve<IMainWindow>() as System.Windows.Window;
        }

        #endregion
    }
}
