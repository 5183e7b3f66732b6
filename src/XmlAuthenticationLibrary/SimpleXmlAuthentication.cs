/*
 * Authenticates and manages users whose records are loaded from a file path through
 * ProtectedFileSerializer and written back to that same path after each user edit. Members that
 * call ValidateState throw ObjectNotInitialisedException until Initialise(string) has loaded the
 * file. Stored passwords are plain or encrypted according to the collection's PasswordEncrypted
 * flag and EncryptionKey, and GetPlainPassword and GetEncryptedPassword convert them at every
 * comparison and write. A successful login stores the matched user name in LoggedInUser and resets
 * the timeout timer; when the timer expires the name is cleared. Session changes are reported
 * through the LoggedOut, UserStateChanged, UserLogInFailed and UserPasswordChangeRequired events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Common;
using Common.Helpers;
using Common.UI.Helpers;
using NormeRex.Security.Common;
using NormeRex.Security.Common.Exceptions;
using UsersUser = NormeRex.Security.Data.Models.UsersUser;
using UsersUserRecord = NormeRex.Security.Data.Models.UsersUserRecord;
using NormeRex.PlugIns.Interfaces.Security;
using ProtectedFileSerializer = Common.Helpers.ProtectedFileSerializer;

namespace XmlAuthenticationLibrary
{
  public class SimpleXmlAuthentication : IAuthentication, IDisposable, IUserManagement, IDefaultCredentialsContainer
  {
    /// <summary>
    /// Set to true only at the end of Initialise(string config), which the anonymous overload also
    /// calls; the default-credentials and isSynchronized overloads leave it unchanged.
    /// </summary>
    private bool _isInitialised = false;
    /// <summary>
    /// Created once in the constructor, and its TimeOut event is wired to OnTimeOut, so an expired
    /// session clears LoggedInUser.
    /// </summary>
    protected readonly AuthenticationTimeOutTimer _timeOutTimer = null;
    /// <summary>
    /// The users file path, kept so that SaveChanges writes back to it and ReloadData reads it
    /// again.
    /// </summary>
    private string _config = null;
    protected int _sessionDuration;
    /// <summary>
    /// Null means nobody is logged in; otherwise it holds the stored user name or the anonymous
    /// name, and callers read it through ToString.
    /// </summary>
    private object _loggedInUser = null;
    /// <summary>
    /// Replaced by Initialise, which also makes sure User is a non-null array so the LINQ queries
    /// over it can run.
    /// </summary>
    protected Users _userCollection = new Users();
    private string _defaultUserName;
    private string _loginWindowTitle;
    private string _defaultPassword;

    public object LoggedInUser
    {
      get { return _loggedInUser; }
      protected set { _loggedInUser = value; }
    }

    public SimpleXmlAuthentication()
    {
      _timeOutTimer = new AuthenticationTimeOutTimer(new NormeRex.Desktop.Logging.Log());
      _timeOutTimer.TimeOut += OnTimeOut;
    }

    public string LoginWindowTitle
    {
      get { return _loginWindowTitle; }
      set { _loginWindowTitle = value; }
    }

    public virtual void Initialise(string config)
    {
      _config = config;
      // A read failure is rethrown when the file exists; if the file is missing, an empty
      // collection is used and the first SaveChanges writes it to config.
      try
      {
        _userCollection = ProtectedFileSerializer.Deserialize<Users>(config);
      }
      catch (Exception ex)
      {
        Debug.Fail(ex.Message, ex.StackTrace);
        if (File.Exists(config)) throw;
        // create a default user
        _userCollection = new Users();
      }

      // A document without User elements can deserialize with a null array, so an empty one is put
      // in its place.
      if (_userCollection.User == null)
      {
        _userCollection.User = new UsersUser[0];
      }

      _isInitialised = true;
    }

    public void ApplySecurityOptions(ISecurityOptions securityOptions)
    {
      _sessionDuration = securityOptions.SessionDuration;
      _timeOutTimer.UpdateInterval(_sessionDuration);
      ApplyEncryption(securityOptions.EncryptPassword, securityOptions.EncryptionKey);
    }

    private void ApplyEncryption(bool encryptPassword, string encryptionKey)
    {
      // Returns early when nothing changes. If both flags are false, the key is ignored. If both
      // are true and the keys match, nothing is done. Changing from encrypted with key K1 to
      // encrypted with key K2 decrypts with K1 and then encrypts with K2.
      if (encryptPassword == _userCollection.PasswordEncrypted && (!encryptPassword || encryptionKey == _userCollection.EncryptionKey))
      {
        return;
      }

      // Decryption must come before the flag and key are overwritten below, because it needs the
      // old key.
      if (_userCollection.PasswordEncrypted)
      {
        DecryptPasswords(_userCollection.EncryptionKey);
      }

      if (encryptPassword)
      {
        EncryptPasswords(encryptionKey);
      }

      // Updated only after the conversion, so GetPlainPassword and GetEncryptedPassword then match
      // the stored form.
      _userCollection.PasswordEncrypted = encryptPassword;
      _userCollection.EncryptionKey = encryptionKey;

      SaveChanges();
    }

    public string LogIn(object ownerWindowHandle, out string providedUserName)
    {
      return LogIn(GetUserCredentials, ownerWindowHandle, out providedUserName);
    }

    /// <summary>
    /// Returns null on success and also when the provider returns no credentials (a cancelled
    /// prompt); otherwise it returns the failure text. providedUserName is set to "" first so it
    /// has a value on every exit.
    /// </summary>
    protected virtual string LogIn(Func<object, UserCredentials?> credentialsProvider, object ownerWindowHandle,  out string providedUserName)
    {
      ValidateState();
      providedUserName = "";
      // Callers that may hold an anonymous session clear it first through LeaveCurrentUser.
      if (LoggedInUser != null) throw new UserAlreadyLoggedInException();
      var credentials = credentialsProvider(ownerWindowHandle);
      if (credentials == null) return null;
      var credentialsValue = credentials.Value;
      providedUserName = credentialsValue.UserName;
      // A match needs a case-insensitive name, an equal decrypted password and Enabled; Locked is
      // not checked here. SingleOrDefault throws if more than one record matches.
      var user = (from u in _userCollection.User
                  where StringComparer.InvariantCultureIgnoreCase.Equals(u.UserName, credentialsValue.UserName)
                        && GetPlainPassword(u.Password) == credentialsValue.Password && u.Enabled
                  select u).SingleOrDefault();
      if (user != null)
      {
        // Stores the name as it is saved in the file, so typing "ADMIN" against a stored "Admin"
        // stores "Admin".
        LoggedInUser = user.UserName;
        _timeOutTimer.Reset();
        return null;
      }
      return "LogIn attempt failed.";
    }

    protected virtual UserCredentials? GetUserCredentials(object ownerWindowHandle)
    {
      return LogInHelper.GetUserCredentials(ownerWindowHandle, LoginWindowTitle);
    }

    public virtual string AutoLogIn(string userName, string password)
    {
      string providedUserName;
      // The lambda ignores the window handle and always supplies the given credentials, so no
      // prompt is shown.
      return LogIn(_ => new UserCredentials(userName, password), null, out providedUserName);
    }

    public virtual void LogOut()
    {
      ValidateState();
      // The timer is stopped before the check, so it stays stopped even when nobody was logged in
      // and the call throws.
      _timeOutTimer.Stop();
      if (LoggedInUser == null) throw new UserNotLoggedInException();
      var userName = LoggedInUser.ToString();
      LoggedInUser = null;
      RaiseLogOut(userName, LogOutType.UserLogOut);
    }

    /// <summary>
    /// Runs when the timer's TimeOut event fires, and reports the logout as LogOutType.TimeOut
    /// rather than a user logout.
    /// </summary>
    private void OnTimeOut(AuthenticationTimeOutTimer timer)
    {
      if (LoggedInUser == null) throw new UserNotLoggedInException();
      var userName = LoggedInUser.ToString();
      LoggedInUser = null;
      RaiseLogOut(userName, LogOutType.TimeOut);
    }

    public void ResetLogOutTimeOutTimer()
    {
      ValidateState();
      _timeOutTimer.Reset();
    }

    protected void ValidateState()
    {
      if (!_isInitialised || _userCollection == null) throw new ObjectNotInitialisedException();
    }

    public event EventHandler<LogOutEventArgs> LoggedOut;

    /// <summary>
    /// Raises LoggedOut first, then UserStateChanged. A timeout maps to SessionAutoLogOutTimeOut
    /// and any other type maps to LoggedOutFromSession.
    /// </summary>
    protected void RaiseLogOut(string userName, LogOutType logOutType)
    {
      ValidateState();
      if (LoggedOut != null)
      {
        LoggedOut(this, new LogOutEventArgs(userName, logOutType));
      }
      RaiseUserStateChanged(userName, logOutType == LogOutType.TimeOut ? SessionChangedState.SessionAutoLogOutTimeOut : SessionChangedState.LoggedOutFromSession);
    }

    public virtual void SetUserLoginSummary(string userName, string lastLoginAttempt)
    {
      // System administrators return here before the lookup, so their login summary is never
      // written and no error is thrown even when other users are missing.
      var user = GetUserSettings(userName);
      // MA-1091 if user is admin, do not update the loginattempt.
      if (user != null && user.Level == UserLevel.SystemAdministrator) { return; }

      var existingUser = FindUserInCollection(userName);
      if (existingUser == null)
      {
        throw new InvalidOperationException("User with a given name does not exist.");
      }
      existingUser.LastLoginAttempt = lastLoginAttempt;
      SaveChanges();
    }

    public virtual bool PasswordManagement
    {
      get { return true; }
    }

    public virtual bool PasswordValidation
    {
      get { return false; }
    }

    public virtual bool OSManagedSecurity
    {
      get { return false; }
    }

    public virtual SecurityLevels ConsoleAccess
    {
      get { return SecurityLevels.SecurityAdministrator; }
    }

    public bool TryStartEditingSession()
    {
      return true;
    }

    public void CloseSession()
    {
    }

    public virtual IEnumerable<IUserSettings> GetUsers()
    {
      ValidateState();
      // The query is deferred, so it reflects the User array at enumeration time. Each wrapper
      // gets GetPlainPassword to read the stored password.
      return from u in _userCollection.User
        select (IUserSettings)new XmlUserSettings(u, GetPlainPassword);
    }

    public virtual IUserSettings GetUserSettings(string userName)
    {
      var user = FindUserInCollection(userName);
      return user == null ? null : new XmlUserSettings(user, GetPlainPassword);
    }

    public void CreateUser(IUserSettings settings)
    {
      var existingUser = FindUserInCollection(settings.UserName);
      if (existingUser != null)
      {
        throw new InvalidOperationException("User with the same name is already in use.");
      }
      // The password is stored in the collection's current form, and the history starts empty.
      var newUser = new UsersUser
      {
        UserName = settings.UserName,
        FullName = settings.FullName,
        Password = GetEncryptedPassword(settings.Password),
        Enabled = settings.IsEnabled,
        Group = settings.Group,
        Level = settings.Level.Map(),
        LastPasswordChange = DateTime.UtcNow,
        PasswordHistory = new UsersUserRecord[0]
      };
      // Builds a new array with the new record added, because the array length is fixed. Duplicate
      // names were already rejected above.
      _userCollection.User = _userCollection.User.Union(new[] { newUser }).ToArray();
      SaveChanges();
    }

    public void UpdateUser(string originalUserName, IUserSettings settings)
    {
      var existingUser = FindUserInCollection(originalUserName);
      if (existingUser == null)
      {
        throw new InvalidOperationException("User with a given name does not exist");
      }

      existingUser.UserName = settings.UserName;
      existingUser.FullName = settings.FullName;
      // Compares plain text, so an unchanged password adds no history entry and keeps
      // LastPasswordChange.
      if (settings.Password != GetPlainPassword(existingUser.Password))
      {
        UpdateUserPassword(existingUser, settings.Password);
      }
      existingUser.Enabled = settings.IsEnabled;
      existingUser.Locked = settings.IsLocked;
      existingUser.Group = settings.Group;
      existingUser.Level = settings.Level.Map();
      SaveChanges();
    }

    /// <summary>
    /// History is kept newest first. With the history [A, B], the new array has length 3 and CopyTo
    /// at index 1 gives [empty, A, B]; slot 0 then gets the outgoing password, still in its stored
    /// form. A null history becomes a single slot.
    /// </summary>
    private void UpdateUserPassword(UsersUser existingUser, string newPassword)
    {
      if (existingUser.PasswordHistory == null)
      {
        existingUser.PasswordHistory = new UsersUserRecord[1];
      }
      else
      {
        var newHistory = new UsersUserRecord[existingUser.PasswordHistory.Length + 1];
        existingUser.PasswordHistory.CopyTo(newHistory, 1);
        existingUser.PasswordHistory = newHistory;
      }
      existingUser.PasswordHistory[0] = new UsersUserRecord { Password = existingUser.Password };
      existingUser.Password = GetEncryptedPassword(newPassword);
      existingUser.LastPasswordChange = DateTime.UtcNow;
    }

    public virtual void SetUserPassword(string userName, string oldPassword, string newPassword)
    {
      var user = FindUserInCollection(userName);
      if (user == null)
      {
        throw new InvalidOperationException("User with a given name does not exist");
      }
      // The old password is checked in plain text, so this works whether or not passwords are
      // encrypted.
      if (GetPlainPassword(user.Password) != oldPassword)
      {
        throw new InvalidOperationException("The current password is incorrect.");
      }
      UpdateUserPassword(user, newPassword);
      SaveChanges();
    }

    public void SetUserEnabledState(string userName, bool state)
    {
      var user = FindUserInCollection(userName);
      if (user == null)
      {
        throw new InvalidOperationException("User with a given name does not exist");
      }
      user.Enabled = state;
      SaveChanges();
    }

    public void SetUserLockedState(string userName, bool state)
    {
      var user = FindUserInCollection(userName);
      if (user == null)
      {
        throw new InvalidOperationException("User with a given name does not exist");
      }
      user.Locked = state;
      SaveChanges();
    }

    private void SaveChanges()
    {
      // The access check runs before serializing, so a refused write throws before the file is
      // touched. The whole collection is written each time.
      ValidateVirtualStoreAccess(_config);
      ProtectedFileSerializer.Serialize<Users>(_config, _userCollection);
    }

    private UsersUser FindUserInCollection(string userName)
    {
      // Names are matched case-insensitively; SingleOrDefault throws if two stored names differ
      // only in case.
      return (from u in _userCollection.User
              where StringComparer.InvariantCultureIgnoreCase.Equals(u.UserName, userName)
              select u).SingleOrDefault();
    }

    private void ValidateVirtualStoreAccess(string filePath)
    {
      if (IsLegacyVirtualizationDisabled())
      {
        return;
      }
      var fullPath = Path.GetFullPath(filePath);
      var currentIdentity = WindowsIdentity.GetCurrent();
      var currentPrincipal = new WindowsPrincipal(currentIdentity);
      var principalIsAdmin = currentPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
      var osVersionInt = Environment.OSVersion.Version.Major;
      // Throws only on an OS major version above 5, for a non-administrator, when the file is
      // under Program Files, Program Files (x86) or CommonApplicationData.
      if (osVersionInt > 5 && !principalIsAdmin && (SpecialFolderRecursivelyContains(Environment.SpecialFolder.ProgramFiles, fullPath) || SpecialFolderRecursivelyContains(Environment.SpecialFolder.ProgramFilesX86, fullPath) || SpecialFolderRecursivelyContains(Environment.SpecialFolder.CommonApplicationData, fullPath)))
      {
        throw new Exception(string.Format("Changes to {0} cannot be made because the running process does not belong to the Administrator role and the file is located in a protected folder.", filePath));
      }
    }

    private bool SpecialFolderRecursivelyContains(Environment.SpecialFolder specialFolder, string fullPath)
    {
      var progFilesPath = Environment.GetFolderPath(specialFolder);
      // A lowercase prefix test, so "C:\Program Files" also matches paths under "C:\Program Files
      // (x86)".
      return fullPath.ToLowerInvariant().StartsWith(progFilesPath.ToLowerInvariant());
    }

    private bool IsLegacyVirtualizationDisabled()
    {
      // Only an external .manifest file next to the executable is read. Any file there that
      // mentions requestedExecutionLevel skips the protected-folder check.
      var currentProcessPath = Process.GetCurrentProcess().MainModule.FileName;
      if (!File.Exists(currentProcessPath)) throw new InvalidProgramException();
      var manifestFile = currentProcessPath + ".manifest";
      if (File.Exists(manifestFile))
      {
        var manifestContent = File.ReadAllText(manifestFile);
        if (manifestContent.Contains("requestedExecutionLevel"))
        {
          return true;
        }
      }
      return false;
    }

    private void EncryptPasswords(string encryptionKey)
    {
      ConvertPasswords(encryptionKey, Crypto.EncryptStringAES);
    }

    private void DecryptPasswords(string encryptionKey)
    {
      ConvertPasswords(encryptionKey, Crypto.DecryptStringAES);
    }

    /// <summary>
    /// Converts each user's current password and every history entry with the same key; a null
    /// history is treated as empty.
    /// </summary>
    private void ConvertPasswords(string encryptionKey, Func<string, string, string> method)
    {
      foreach (var user in _userCollection.User)
      {
        user.Password = method(user.Password, encryptionKey);
        foreach (var record in user.PasswordHistory ?? new UsersUserRecord[0])
        {
          record.Password = method(record.Password, encryptionKey);
        }
      }
    }

    private string GetPlainPassword(string password)
    {
      // Uses the collection's current flag and key, so ApplyEncryption must update them only after
      // converting the stored passwords.
      var encrypted = _userCollection.PasswordEncrypted;
      var key = _userCollection.EncryptionKey;
      return encrypted ? Crypto.DecryptStringAES(password, key) : password;
    }

    private string GetEncryptedPassword(string password)
    {
      var encrypted = _userCollection.PasswordEncrypted;
      var key = _userCollection.EncryptionKey;
      return encrypted ? Crypto.EncryptStringAES(password, key) : password;
    }

    public virtual void Dispose()
    {
    }

    public virtual string DefaultUserName
    {
      get { return _defaultUserName; }
    }

    public virtual string DefaultPassword
    {
      get { return _defaultPassword; }
      private set { _defaultPassword = value; }
    }

    /// <summary>
    /// Stores the fallback credentials only; it does not load users or mark the object initialised.
    /// </summary>
    public void Initialise(string defaultUserName, string defaultPassword)
    {
      _defaultUserName = defaultUserName;
      DefaultPassword = defaultPassword;
    }

    public bool AutoLogIn(out string providedUserName)
    {
      providedUserName = null;

      // With no default user name, it returns false without calling LogIn. Otherwise success is a
      // null or empty result, and LogIn still throws if someone is already logged in.
      if (string.IsNullOrEmpty(DefaultUserName)) return false;
      var result = LogIn(_ => new UserCredentials(DefaultUserName, DefaultPassword), null, out providedUserName);
      return string.IsNullOrEmpty(result);
    }

    private bool _isAnonymousAllowed;
    private string _anonymousUserName;

    string IAuthentication.LoggedInUser
    {
      // The explicit interface form returns the name as a string, or null when nobody is logged
      // in.
      get { return LoggedInUser == null ? null : LoggedInUser.ToString(); }
    }

    // The users file is read in this process; there is no session shared through a service.
    public virtual bool IsSessionSupported
    {
      get { return false; }
    }

    public virtual string UserDomainName
    {
      get { return Environment.MachineName; }
    }

    public string AnonymousUserName
    {
      get { return _anonymousUserName; }
    }

    public void Initialise(bool isSynchronized)
    {
    }

    public virtual void Initialise(string config, bool isAnonymousAllowed, string anonymousUserName = null)
    {
      // The anonymous options are stored before the file is loaded, so they are in place once
      // initialisation completes.
      _isAnonymousAllowed = isAnonymousAllowed;
      _anonymousUserName = anonymousUserName;
      Initialise(config);
    }

    public virtual void ReloadData()
    {
      // Reloads users from the same path; LoggedInUser and the timer are left as they are.
      Initialise(_config);
    }

    public bool LogIn(bool logInAsAnonymous, bool currentUserIsAnonymous)
    {
      // An anonymous login checks no credentials, does not reset the timer and raises no LoggedOut
      // for a cleared anonymous user.
      if (logInAsAnonymous)
      {
        ValidateState();
        if (!_isAnonymousAllowed) return false;
        LeaveCurrentUser(currentUserIsAnonymous);
        LoggedInUser = AnonymousUserName;
        RaiseUserStateChanged(AnonymousUserName, SessionChangedState.LoggedInToSession);
        return true;
      }

      LeaveCurrentUser(currentUserIsAnonymous);
      // An interactive prompt; the out name lets CompleteLogIn report a failure for the name that
      // was typed.
      return CompleteLogIn(LogIn(GetUserCredentials, null, out var providedUserName), providedUserName);
    }

    public bool LogIn(string userName, string password, bool currentUserIsAnonymous)
    {
      ValidateState();
      var user = FindUserInCollection(userName);
      // A locked account fails here before the password is checked. An unknown name falls through
      // to LogIn, which returns the failure text.
      if (user != null && user.Locked)
      {
        RaiseUserLogInFailed(userName, "The user account is locked.", true);
        return false;
      }

      LeaveCurrentUser(currentUserIsAnonymous);
      return CompleteLogIn(LogIn(_ => new UserCredentials(userName, password), null, out var providedUserName), providedUserName);
    }

    /// <summary>
    /// An anonymous session gives way to the user logging in.
    /// </summary>
    private void LeaveCurrentUser(bool currentUserIsAnonymous)
    {
      // Only an anonymous session is cleared. A named user stays logged in, so the following LogIn
      // throws UserAlreadyLoggedInException.
      if (currentUserIsAnonymous && LoggedInUser != null)
      {
        LoggedInUser = null;
      }
    }

    private bool CompleteLogIn(string errorMessage, string providedUserName)
    {
      // The failure event is raised only when a name was entered, so an empty name just returns
      // false.
      if (errorMessage != null)
      {
        if (!string.IsNullOrEmpty(providedUserName)) RaiseUserLogInFailed(providedUserName, errorMessage, false);
        return false;
      }
      // No error and no user means the prompt was cancelled, which returns false without raising
      // an event.
      if (LoggedInUser == null) return false;

      var settings = GetUserSettings(LoggedInUser.ToString());
      // A handler can set Cancel to undo the login that just succeeded: the timer stops and
      // LoggedInUser is cleared before returning false.
      if (settings.IsPasswordChangeRequired && UserPasswordChangeRequired != null)
      {
        var args = new UserPasswordChangeRequiredEventArgs { UserName = settings.UserName };
        UserPasswordChangeRequired(this, args);
        if (args.Cancel)
        {
          _timeOutTimer.Stop();
          LoggedInUser = null;
          return false;
        }
      }
      RaiseUserStateChanged(settings.UserName, SessionChangedState.LoggedInToSession);
      return true;
    }

    bool IAuthentication.ValidateState()
    {
      // A variant of ValidateState that returns false instead of throwing.
      return _isInitialised && _userCollection != null;
    }

    public event EventHandler<UserStateChangedEventArgs> UserStateChanged;

    public event EventHandler<UserLogInFailedEventArgs> UserLogInFailed;

    public event EventHandler<UserPasswordChangeRequiredEventArgs> UserPasswordChangeRequired;

    private void RaiseUserStateChanged(string userName, SessionChangedState state)
    {
      if (UserStateChanged != null)
      {
        UserStateChanged(this, new UserStateChangedEventArgs(userName, state));
      }
    }

    private void RaiseUserLogInFailed(string userName, string errorMessage, bool isLockedOut)
    {
      if (UserLogInFailed != null)
      {
        UserLogInFailed(this, new UserLogInFailedEventArgs { UserName = userName, ErrorMessage = errorMessage, IsLockedOut = isLockedOut });
      }
    }

    public virtual IUserSettings GetOrAddUserSettings(string userName, bool addToCollection = false)
    {
      var settings = GetUserSettings(userName);
      // Returns the existing settings, or null when the user is absent and addToCollection is
      // false.
      if (settings != null || !addToCollection) return settings;

      // The new account is enabled at user level with an empty history; CreateUser saves it, and
      // the re-read returns the stored form.
      CreateUser(new EditableUserSettings { UserName = userName, IsEnabled = true, Level = UserLevel.User, LastPasswordChange = DateTime.UtcNow, PasswordHistory = new string[0] });
      return GetUserSettings(userName);
    }

    public bool AutoLogIn()
    {
      string providedUserName;
      // Uses the default credentials and discards the provided user name.
      return AutoLogIn(out providedUserName);
    }
  }
}
