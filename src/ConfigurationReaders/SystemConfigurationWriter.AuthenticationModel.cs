/*
 * Fills the authentication entries of the system model: it looks up the plugin assembly and class
 * for the configured authentication method and writes the delegated authentication entries only
 * for the delegated method, deleting them otherwise.
 */
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;

namespace ConfigurationReaders
{
  internal partial class SystemConfigurationWriter
  {
    #region Private methods

    private void WriteAuthenticationModel()
    {
      var authenticationMethod = Configuration.Authentication.Method;
      // The method indexes AuthenticationPlugins directly, and the same lookup is repeated for the
      // class name on the next line.
      Model.CreateOrUpdate("AuthenticationAssembly",
        SecuritySettings.AuthenticationPlugins[authenticationMethod].AssemblyName);
      Model.CreateOrUpdate("AuthenticationClass", SecuritySettings.AuthenticationPlugins[authenticationMethod].ClassName);
      WriteDelegatedAuthenticationSettings(authenticationMethod);
    }

    private void WriteDelegatedAuthenticationSettings(AuthenticationMethod authenticationMethod)
    {
      if (authenticationMethod == AuthenticationMethod.DelegatedAuthentication)
      {
        var address = SecuritySettings.DelegatedAuthenticationPlugin;
        Model.CreateOrUpdate("DelegatedAuthenticationAssembly", address.AssemblyName);
        Model.CreateOrUpdate("DelegatedAuthenticationClass", address.ClassName);
        // The interpolation stores the text True; this entry is not deleted on the other branch,
        // so a value already in the model stays.
        Model.CreateOrUpdate("SynchronizeMultipleProcesses", $"{true}");
        return;
      }

      // Deleting these keeps the written model free of delegated plugin entries when any other
      // method is chosen.
      Model.Delete("DelegatedAuthenticationAssembly");
      Model.Delete("DelegatedAuthenticationClass");
    }

    #endregion
  }
}
