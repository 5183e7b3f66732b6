/*
 * Applies a security configuration to the machine as one sequence. When protection is on, the
 * configuration is validated first. The authentication service is then stopped, protection is
 * enabled or disabled, and finally the sync service is started or left stopped, with its state
 * recorded in the registry settings. Validation happens before the service is stopped, so a
 * rejected configuration leaves the service as it was, while an exception in a later step leaves
 * it stopped. The configuration is kept in a field shared by the private steps, which is why
 * Configure sets it first.
 */
using App.FolderSecurity;
using NormeRex.Desktop.Security.Helpers;
using NormeRex.PlugIns.Configuration;
using NormeRex.Security.Files;
using System;

namespace NormeRex.Desktop.Security.Configuration
{
    public class Configurator
    {
        private readonly IRegistrySettings _registry;
        private readonly SecureFileOperations _secureFileOperations;
        private readonly AuthenticationServiceController _serviceController;
        private readonly ConfigurationValidator _configurationValidator;
        private readonly IdentityConfigurator _securityIdentityConfigurator;
        private readonly SecurityConfigurator _managerFolderConfigurator;
        private readonly AssayDataFolderConfigurator _assayDataFolderConfigurator;
        private readonly RegistryConfigurationWriter _registryConfigurationWriter;
        /// <summary>
        /// Set by Configure and read by every private step.
        /// </summary>
        private SecurityConfiguration _configuration;

        internal Configurator(
            IRegistrySettings registry, 
            INormeRexDesktopLocations locations, 
            AuthenticationServiceController serviceController,
            ConfigurationValidator configurationValidator,
            IdentityConfigurator identityConfigurator,
            SecurityConfigurator managerFolderConfigurator,
            AssayDataFolderConfigurator assayDataFolderConfigurator,
            RegistryConfigurationWriter registryConfigurationWriter)
        {
            _registry = registry ?? throw new ArgumentNullException(nameof(registry));
            // Built from locations, which this class uses for nothing else.
            _secureFileOperations = new SecureFileOperations(locations);
            _serviceController = serviceController ?? throw new ArgumentNullException(nameof(serviceController));
            _configurationValidator = configurationValidator ?? throw new ArgumentNullException(nameof(configurationValidator));
            _securityIdentityConfigurator = identityConfigurator ?? throw new ArgumentNullException(nameof(identityConfigurator));
            _managerFolderConfigurator = managerFolderConfigurator ?? throw new ArgumentNullException(nameof(managerFolderConfigurator));
            _assayDataFolderConfigurator = assayDataFolderConfigurator ?? throw new ArgumentNullException(nameof(assayDataFolderConfigurator));
            _registryConfigurationWriter = registryConfigurationWriter ?? throw new ArgumentNullException(nameof(registryConfigurationWriter));
        }

        private IRegistrySettings Registry => _registry;
        private SecureFileOperations SecureFileOperations => _secureFileOperations;
        private AuthenticationServiceController ServiceController => _serviceController;
        private ConfigurationValidator ConfigurationValidator => _configurationValidator;
        private IdentityConfigurator SecurityIdentityConfigurator => _securityIdentityConfigurator;
        private SecurityConfigurator ManagerFolderConfigurator => _managerFolderConfigurator;
        private AssayDataFolderConfigurator AssayDataFolderConfigurator => _assayDataFolderConfigurator;
        private RegistryConfigurationWriter RegistryConfigurationWriter => _registryConfigurationWriter;
        
        private SecurityConfiguration Configuration
        {
            get { return _configuration; }
            set { _configuration = value; }
        }

        public void Configure(SecurityConfiguration configuration)
        {
            if (configuration is null) throw new ArgumentNullException(nameof(configuration));

            Configuration = configuration;
            // A disabled configuration is never validated, so disabling proceeds even with
            // settings that would fail the checks.
            if (Configuration.Enable)
            {
                ConfigurationValidator.Validate(Configuration);
            }

            // The service is stopped in both branches; SetupSyncService decides afterwards whether
            // it runs again.
            ServiceController.StopService();

            if (Configuration.Enable)
            {
                Enable();
            }
            else
            {
                Disable();
            }

            SetupSyncService();
        }

        private void SetupSyncService()
        {
            // The sync service runs only under NormeRex authentication with protection enabled. In
            // every other case it stays stopped.
            bool isEnabled = (Configuration.Authentication.Method == AuthenticationMethod.MAD) &&
                             (Configuration.Enable);

            if (isEnabled)
            {
                ServiceController.StartService();
            }

            // The flag is written in every case, so after a disable or a non-MAD configuration it
            // is set to false.
            Registry.SyncServiceRunningState = isEnabled;
        }

        private void Disable()
        {
            // Disabling still hands the configuration to the folder configurator, the same call
            // Enable makes through ConfigureFolders.
            ManagerFolderConfigurator.Configure(Configuration);

            // Existing settings are overwritten by writing a freshly constructed
            // SecurityConfiguration, carrying whatever values its constructor sets.
            if (Configuration.DeleteExistingDataOnDisable)
            {
                DeleteAppSettings();
            }

            SecureFileOperations.RemoveSecureFileOperations();
            // The enabled flag is cleared last, after folders, settings and secure file operations
            // have been handled.
            Registry.IsEnabled = false;
        }

        private void DeleteAppSettings()
        {
            RegistryConfigurationWriter.Write(new SecurityConfiguration());
        }

        /// <summary>
        /// Configure has validated the configuration before the service was stopped. Accounts are
        /// set up before folders, and settings are written before secure file operations are set up.
        /// </summary>
        private void Enable()
        {
            SecurityIdentityConfigurator.ConfigureAuthenticationGroup(Configuration);
            SecurityIdentityConfigurator.SetupInternalUsers(Configuration);
            ConfigureFolders();
            WriteAppSettings();
            SecureFileOperations.SetupSecureFileOperations();
        }

        private void WriteAppSettings()
        {
            RegistryConfigurationWriter.Write(Configuration);
        }

        private void ConfigureFolders()
        {
            ManagerFolderConfigurator.Configure(Configuration);
            // The manager folder is configured before the assay data folder, and both run before
            // settings are written.
            AssayDataFolderConfigurator.ApplyConfiguration(Configuration);
        }
    }
}
