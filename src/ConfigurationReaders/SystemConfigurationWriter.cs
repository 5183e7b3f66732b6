/*
 * Builds the system configuration model. Each write starts from the embedded system configuration,
 * overwrites or removes entries for authentication, session, autologin and logging from the
 * security configuration, and then passes the whole model to the gateway. Model is state shared
 * between WriteSettings and every helper in both partial files, so the helpers may run only after
 * it has been loaded. Values are stored as strings, with booleans and numbers formatted through
 * interpolation.
 */
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using System;

namespace ConfigurationReaders
{
  internal partial class SystemConfigurationWriter : ConfigurationWriterBase
  {
    private readonly IConfigurationGateway _configurationFilesGateway;

    public SystemConfigurationWriter(IConfigurationGateway configurationGateway)
    {
      _configurationFilesGateway = configurationGateway 
        ?? throw new ArgumentNullException(nameof(configurationGateway));
    }

    #region Private properties

    private IConfigurationGateway ConfigurationFilesGateway => _configurationFilesGateway;
    private configuration Model { get; set; }

    #endregion
    
    #region Private methods

    protected override void WriteSettings()
    {
      // Loading the embedded model on every call means entries not touched here keep their
      // embedded values rather than those from an earlier write.
      Model = EmbeddedConfigurationGateway.ReadSystemConfiguration();
      WriteModel();
      ConfigurationFilesGateway.WriteSystemConfiguration(Model);
    }

    private void WriteModel()
    {
      WriteAuthenticationModel();
      WriteSessionSettings();
      WriteAutologinModel();
      WriteLoggingModel();
    }

    private void WriteSessionSettings()
    {
      Model.CreateOrUpdate("SessionDuration", $"{Configuration.Options.SessionDuration}");
      Model.CreateOrUpdate("RefreshUsersOnAppLaunch", $"{Configuration.Options.RefreshUsersOnAppLaunch}");
      Model.CreateOrUpdate("RefreshUsersOnSMLaunch", $"{Configuration.Options.RefreshUsersOnSMLaunch}");
    }

    private void WriteLoggingModel()
    {
      var loggingMethod  = Configuration.Logs.Method;

      // One logging method selects both the login log plugin and the audit trail plugin, each
      // looked up in its own table.
      Model.CreateOrUpdate("LogInLogAssembly", SecuritySettings.LoginLoggingPlugins[loggingMethod].AssemblyName); 
      Model.CreateOrUpdate("LogInLogClass", SecuritySettings.LoginLoggingPlugins[loggingMethod].ClassName);
      Model.CreateOrUpdate("LogInLogXmlFilePath", Configuration.Logs.GetLoginLogMaterFileName());

      Model.CreateOrUpdate("AuditTrailAssembly", SecuritySettings.AuditLoggingPlugins[loggingMethod].AssemblyName); 
      Model.CreateOrUpdate("AuditTrailClass", SecuritySettings.AuditLoggingPlugins[loggingMethod].ClassName);
      Model.CreateOrUpdate("AuditTrailXmlFilePath", Configuration.Logs.GetAuditTrailMaterFileName());
    }

    private void WriteAutologinModel()
    {
      // A null Enabled counts as disabled, so UseAutologinAccount is then written as False and
      // AutologinUserName is removed.
      var autologinEnabled = Configuration.Autologin.Enabled ?? false;
      
      Model.CreateOrUpdate("UseAutologinAccount", $"{autologinEnabled}");
      if (autologinEnabled)
      {
        Model.CreateOrUpdate("AutologinUserName", "MAD Autologin");
        return;
      }
      
      Model.Delete("AutologinUserName");
    }

    #endregion
  }
}
