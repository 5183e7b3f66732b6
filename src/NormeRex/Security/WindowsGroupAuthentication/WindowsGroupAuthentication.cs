  /*
   * Authenticates Windows accounts in multi-user mode and admits them only when UsersGateway
   * returns an enabled, unlocked user. An interactive login first goes through the resolved
   * account authentication service. A valid logon records a password-expiry flag per identity
   * name, stops expired non-local accounts, and passes the rest to the identity check. Autologin
   * builds fixed password-less credentials and goes straight to the identity check. Init enforces
   * the domain settings, and a password change maps a SID to an identity name and clears that
   * name's expiry flag on success.
   */
  using System;
  using System.Threading.Tasks;
  
  using NormeRex.Security.Common;
  using NormeRex.Security.Common.AD;
  using NormeRex.Security.Data;
  using NormeRex.Security.Data.Helpers;
  using NormeRex.Security.Data.Interfaces;
  using NormeRex.Security.Data.Models;
  using NormeRex.Security.XmlAuthentication;
  using NormeRex.PlugIns;
  using NormeRex.Data;
  using NormeRex.PlugIns.Logging;
  using Support;
  
  namespace NormeRex.Security.WindowsGroupAuthentication
  {
    // ReSharper disable once UnusedMember.Global
    public class WindowsGroupAuthentication : SimpleXmlAuthentication
    {
      /// <summary>
      /// Fixed account name used for autologin credentials; isAutologinUser compares identity names
      /// against it with Str.Cmpi to choose the autologin-specific error.
      /// </summary>
      private const string UsernameAutologin = @"MAD Autologin";
      private const string ErrorMessageAutologinNotAvailable = @"The autologin account is not available.";
      private readonly IAccountAuthentication accountAuthentication;
  
      public WindowsGroupAuthentication(IDependencyContainer container)
        : base(container)
      {
        Mode = AuthenticationMode.MultiUser;
        accountAuthentication = container.Resolve<IAccountAuthentication>();
      }
  
      public override bool PasswordValidation => false;
      public override bool ExplicitAuthentication => true;
      public override bool CanCreateUsers => false;
  
      private IAccountAuthentication AccountAuthentication => accountAuthentication;
  
      #region Abstract methods implementation
  
      protected override UsersGatewayBase CreateGateway()
      {
        return Container.Resolve<WindowsUsersGateway>();
      }
  
      public override void Init(UserManagementSettings settings)
      {
        base.Init(settings);
      
        // Checked after base.Init so the management flags reflect the new settings. A domain of
        // "." is rejected here; "." is the same domain value the autologin credentials use.
        if (IsDomainUserManagement)
        {
          if (string.Equals(UserDomainName, "."))
          {
            throw new ArgumentException(@"The Users.xml configuration is invalid. The domain authentication requires the domain name to be specified.");
          }
        }
        
        // Local and domain management cannot both be set, so having both flags throws instead of
        // picking one.
        if (IsLocalUserManagement)
        {
          if (IsDomainUserManagement)
          {
            throw new ArgumentException(@"The Users.xml configuration is invalid. The local machine and domain authentication are mutually exclusive.");
          }
        }
      }
  
      protected override CredentialsProvider GetAutologinCredentialsProvider()
      {
        Log.Debug(string.Format(@"{0}.{1}()", GetType(), @"GetAutologinCredentialsProvider"), null);
        return new CredentialsProvider(credentialsProviderAsync);
      }
  
      private Task<AuthenticationResult> credentialsProviderAsync(AuthenticationValidator validator)
      {
        // The check is synchronous, so the result is wrapped in an already completed task.
        return Task.FromResult(credentialsProvider());
      }
  
      private AuthenticationResult credentialsProvider()
      {
        // Autologin skips authenticateUser entirely and passes false, so FetchUser receives the
        // credentials themselves, with a null password.
        return validateIdentity(createAutologinCredentials(), false);
      }
  
      private UserCredentials createAutologinCredentials()
      {
        return new UserCredentials(UsernameAutologin, null, ".");
      }
  
      protected override AuthenticationResult ValidateUserCredentials(UserCredentials? credentials)
      {
        Log.Debug($@"{GetType()}.{nameof(ValidateUserCredentials)}({credentials?.GetIdentityName()})");
  
        // Null credentials and empty credentials both end here as InputInvalid, and neither
        // reaches the logon service.
        if (credentials?.IsEmpty ?? true)
        {
          Log.Debug(@"Credentials empty");
          return AuthenticationResult.InputInvalid(credentials, EmptyCredentialsMessage);
        }
        
        // Any exception from logon or lookup becomes a StateInvalid result, so callers get a
        // result instead of a throw; the exception is only logged.
        try
        {
          return validateCredentialsUnsafe(credentials.GetValueOrDefault());
        }
        catch (Exception e)
        {
          Log.Debug(@"Failed to login.", e);
          return AuthenticationResult.StateInvalid(credentials, @"Unexpected exception during authentication.");
        }
      }

      private AuthenticationResult validateCredentialsUnsafe(UserCredentials credentials)
      {
        Log.Debug(@"ValidateCredentialsUnsafe");
  
        LogonResult r = authenticateUser(credentials);
        // A failed logon returns InputInvalid carrying the service's own error message, and the
        // expiry flag is left untouched.
        if (!r.AreCredentialsValid)
        {
          Log.Debug($@"{"ValidateCredentialsUnsafe"}<-{r}");
          return AuthenticationResult.InputInvalid(credentials, r.ErrorMessage);
        }
  
        var identityName = credentials.GetIdentityName();
  
        // Stored before the expiry branch so that every successful logon updates the flag,
        // including one that is about to be rejected as expired.
        PasswordExpirationStatus[identityName] = r.IsPasswordChangeRequired;
  
        if (r.IsPasswordChangeRequired)
        {
          // An expired non-local account is refused outright. An expired local account continues,
          // and passing true below keeps its credentials out of FetchUser.
          if (!credentials.IsLocal)
          {
            return expiredState(credentials);
          }
        }
  
        var result = validateIdentity(credentials, r.IsPasswordChangeRequired);
  
        Log.Debug($@"{"ValidateCredentialsUnsafe"}<-{result}");
  
        return result;
      }
  
      private static AuthenticationResult expiredState(UserCredentials credentials)
      {
        return AuthenticationResult.StateInvalid(credentials, "The password on your account must be changed before it can be used.\r\nPlease change your account password and try again. (This can be done from your Windows account settings or please contact your administrator.)");
      }

      private AuthenticationResult validateIdentity(UserCredentials credentials, bool autoSuccessfull = false)
      {
        Log.Debug($@"{GetType()}.{"ValidateIdentity"}({credentials.GetIdentityName()})");

        // With autoSuccessfull true, FetchUser gets null instead of the credentials; otherwise the
        // credentials are passed along.
        var user = UsersGateway.FetchUser(credentials.GetIdentityName(), autoSuccessfull ? default(UserCredentials?) : credentials);

        // The checks run in a fixed order: no user, then disabled, then locked. For example, a
        // user who is both disabled and locked gets the disabled message. A missing autologin user
        // gets its own message, and any other missing user is told about the configured groups.
        var result = user == null
          ? isAutologinUser(credentials)
            ? AuthenticationResult.StateInvalid(credentials, ErrorMessageAutologinNotAvailable)
            : AuthenticationResult.StateInvalid(credentials, missingGroupMembershipMessage())
          : !user.Enabled
            ? AuthenticationResult.StateInvalid(credentials, @"Your account has been disabled. Please contact your system administrator.")
            : user.Locked
              ? AuthenticationResult.StateInvalid(credentials, "Your account is locked. Please contact your system administrator.")
              : AuthenticationResult.Success(credentials);

        Log.Debug($@"{"ValidateIdentity"} -> {result}");

        return result;
      }

      private bool isAutologinUser(UserCredentials credentials)
      {
        return Str.Cmpi(credentials.GetIdentityName(), UsernameAutologin);
      }

      private LogonResult authenticateUser(UserCredentials credentials)
      {
        Log.Debug($@"{GetType()}.{"Authenticate"}({credentials.UserName};{credentials.Domain})");

        var result = AccountAuthentication.AuthenticateUser(credentials.Domain, credentials.UserName, credentials.Password);

        Log.Debug($@"<-{result}");

        return result;
      }

      private string missingGroupMembershipMessage()
      {
        return $@"The user must be a member of the preconfigured group(s): {UsersGateway.Config.WindowsGroup}.";
      }

      /// <exception cref="Exception">
      /// Unable to set the user password.
      /// </exception>
      public override void SetUserPassword(string userId, string oldPassword, string newPassword)
      {
        Log.Trace($@"{GetType()}.{nameof(SetUserPassword)}({userId})");
  
        // userId is treated as a SID, and the account service is called with the identity name
        // resolved from it.
        var identityName = WinUsers.GetUserIdentityNameBySid(userId);
        
        Log.Trace(@"Identity: " + identityName);

        var result = AccountAuthentication.ChangePassword(identityName, oldPassword, newPassword);

        Log.Trace($@"{nameof(AccountAuthentication.ChangePassword)}: {result.IsSuccess};{result.ErrorMessage}");

        // A failed change throws with the service's message and leaves the expiry flag as it was.
        if (!result.IsSuccess)
        {
          throw new Exception(result.ErrorMessage);
        }

        // The flag is cleared only after a successful change, so a later logon under this identity
        // name starts out as not expired.
        PasswordExpirationStatus[identityName] = false;
      }
      #endregion Abstract methods implementation
    }
  }
