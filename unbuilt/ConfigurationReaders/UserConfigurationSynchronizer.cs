/*
 * Writes roles and then users through the configuration gateway, and updates Windows accounts from
 * the same user list. Users come from the extended configuration's application users merged by
 * MergeWithSecUsersAll, and that one list goes both to the gateway and to the account update.
 */
using JetBrains.Annotations;
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;

namespace ConfigurationReaders
{
  internal class UserConfigurationSynchronizer : ConfigurationWriterBase
  {
    private readonly IConfigurationGateway _configurationGateway;
    private readonly IWinUsers _winUsers;
    private readonly IWindowsAccounts _accounts;

    public UserConfigurationSynchronizer(
      [NotNull] IConfigurationGateway configurationGateway,
      [NotNull] IWindowsAccounts accounts,
      [NotNull] IWinUsers winUsers)
    {
      _configurationGateway = configurationGateway ?? throw new System.ArgumentNullException(nameof(configurationGateway));
      _accounts = accounts ?? throw new System.ArgumentNullException(nameof(accounts));
      _winUsers = winUsers ?? throw new System.ArgumentNullException(nameof(winUsers));
    }

    protected IConfigurationGateway ConfigurationGateway => _configurationGateway;
    protected IWindowsAccounts Accounts => _accounts;
    protected IWinUsers WinUsers => _winUsers;

    protected override void WriteSettings()
    {
      WriteRoles();
      WriteUsers();
    }

    private void WriteRoles()
      => ConfigurationGateway.WriteRoles(Configuration.Roles);

    private void WriteUsers()
    {
      // The merged list is built once, so the stored users and the Windows account update see the
      // same entries.
      var mergedUsers = Configuration.Extended.AppUsers.MergeWithSecUsersAll(true);

      ConfigurationGateway.WriteUsers(mergedUsers);

      Accounts.UpdateWindowsAccounts(mergedUsers, true);
    }
  }
}
