/*
 * Holds editable security options for a settings view: the constructor reads them from an
 * ISecurityOptions, and ToSecurityOptions writes them back. The constructor turns a stored zero,
 * which means a feature is off, into an off toggle plus a usable default value. ToSecurityOptions
 * reverses this by writing 0 for each disabled toggle. Range and Required attributes bound the
 * individual values, and a rule added in the constructor also limits SessionDuration to 30–3600
 * seconds while sessions are enabled. Each toggle setter raises a change notice for its dependent
 * value, and the session duration setter raises one for HasErrors.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using NormeRex.Desktop;
using NormeRex.PlugIns.Validation;
using NormeRex.Security.Data.Interfaces;

namespace App.Archiving
{
  class SecuritySettingsViewModel : ValidationViewModel
  {
    #region Private fields

    /// <summary>
    /// Bounds used by the Range attributes below. MinValue and MaxValue, 1 and 16, are shared by
    /// several of them, and C# lets these constants refer to ones declared further down.
    /// </summary>
    private const int FailedLoginAttemptsCountMin = MinValue;
    private const int FailedLoginAttemptsCountMax = MaxValue;
    private const int PasswordHistoryCountMin = 0;
    private const int PasswordHistoryCountMax = 32;
    private const int PasswordAgingMin = MinValue;
    private const int PasswordAgingMax = int.MaxValue;
    private const int PasswordMinLengthMin = MinValue;
    private const int PasswordMinLengthMax = 32;
    /// <summary>
    /// The Range lower bound for session duration reuses the logon minimum of 30. Its upper bound
    /// is int.MaxValue, so the 3600-second ceiling comes only from IsSessionDurationValid.
    /// </summary>
    private const int SessionDurationMin = SessionDurationMinOnLogon;
    private const int SessionDurationMax = int.MaxValue;

    private const int MinValue = 1;

    private const int MaxValue = 16;

    /// <summary>
    /// Duration shown when the stored value is below 30 seconds, including 0 for a disabled
    /// session.
    /// </summary>
    private const int DefaultSessionDuration = 300;

    private const int SessionDurationMinOnLogon = 30;
    private const int SessionDurationMaxOnLogon = 3600;
    private readonly bool _isPasswordSettingsAvailable;
    private bool _isLockOutEnabled;
    private int _failedLoginAttemptsCount;
    private bool _isAgingEnabled;
    private int _passwordAging;
    private int _passwordHistoryCount;
    private int _passwordMinLength;
    private bool _isSessionEnabled;
    private int _sessionDuration;
    private bool _encryptPassword;
    private string _encryptionKey;
    private bool _refreshUsersOnAppLaunch;
    private bool _refreshUsersOnSMLaunch;
    private readonly bool _explicitAuthentication;

    #endregion

    #region Constructors

    public SecuritySettingsViewModel(
      ISecurityOptions options, bool isPasswordSettingsAvailable, bool explicitAuthentication)
    {
      _isPasswordSettingsAvailable = isPasswordSettingsAvailable;
      _explicitAuthentication = explicitAuthentication;

      var failedLoginAttemptsCount = options.FailedLoginAttemptsCount;
      FailedLoginAttemptsCount = failedLoginAttemptsCount > 0 ?
        failedLoginAttemptsCount : FailedLoginAttemptsCountMin;
      // A count of 0 means lockout is off, and ToSecurityOptions writes 0 back when it is
      // disabled. The stored count is tested here.
      IsLockOutEnabled = failedLoginAttemptsCount > 0;
      var passwordAging = options.PasswordAging;
      // A stored aging of 0 becomes 1 here with the toggle off, so turning aging back on starts
      // from a value that passes the Range check.
      PasswordAging = passwordAging > 0 ? passwordAging : PasswordAgingMin;
      IsAgingEnabled = passwordAging > 0;
      PasswordHistoryCount = options.PasswordHistoryCount;
      PasswordMinLength = options.PasswordMinLength;
      var sessionDuration = options.SessionDuration;
      // Worked cases: stored 600 gives 600 and enabled; stored 10 gives 300 and enabled, because
      // the enabled test uses the stored value; stored 0 gives 300 and disabled.
      SessionDuration = sessionDuration >= SessionDurationMinOnLogon ?
        sessionDuration : DefaultSessionDuration;
      IsSessionEnabled = sessionDuration > 0;
      EncryptPassword = options.EncryptPassword;
      EncryptionKey = options.EncryptionKey;
      RefreshUsersOnAppLaunch = options.RefreshUsersOnAppLaunch;
      RefreshUsersOnSMLaunch = options.RefreshUsersOnSMLaunch;

      // Builds a lambda that reads SessionDuration on this instance through its getter method, so
      // AddRule can attach the session rule to that property.
      Expression<Func<int>> propertyAccessor =
            Expression.Lambda<Func<int>>(Expression.Property(Expression.Constant(
                   this), GetType().GetMethod("get_SessionDuration")));

      // The message is passed as a lambda and is built only when it is asked for.
      AddRule(propertyAccessor, new ValidationRule(
                  IsSessionDurationValid, () => GetValidationErrorMessage()));
    }

    #endregion

    #region Properties

    public bool IsLockOutEnabled
    {
      get
      {
        return _isLockOutEnabled;
      }
      set
      {
        Set(ref _isLockOutEnabled, value);
        // Also raises a change notice for the count, since whether the count is used depends on
        // this toggle.
        RaisePropertyChanged(nameof(FailedLoginAttemptsCount));
      }
    }

    [Range(FailedLoginAttemptsCountMin, FailedLoginAttemptsCountMax,
      ErrorMessage = "Number of unsuccessful login attempts should be between 1 and 16")]
    public int FailedLoginAttemptsCount
    {
      get
      {
        return _failedLoginAttemptsCount;
      }
      set
      {
        Set(ref _failedLoginAttemptsCount, value);
      }
    }

    public bool IsAgingEnabled
    {
      get
      {
        return _isAgingEnabled;
      }
      set
      {
        Set(ref _isAgingEnabled, value);
        RaisePropertyChanged(nameof(PasswordAging));
      }
    }

    [Range(PasswordAgingMin, PasswordAgingMax,
      ErrorMessage = "Password aging should be a positive number")]
    public int PasswordAging
    {
      get
      {
        return _passwordAging;
      }
      set
      {
        Set(ref _passwordAging, value);
      }
    }

    [Range(PasswordHistoryCountMin, PasswordHistoryCountMax,
      ErrorMessage = "Password history count should be between 0 and 32")]
    public int PasswordHistoryCount
    {
      get
      {
        return _passwordHistoryCount;
      }
      set
      {
        Set(ref _passwordHistoryCount, value);
      }
    }

    [Range(PasswordMinLengthMin, PasswordMinLengthMax,
      ErrorMessage = "Password minimum length should be between 1 and 32")]
    public int PasswordMinLength
    {
      get
      {
        return _passwordMinLength;
      }
      set
      {
        Set(ref _passwordMinLength, value);
      }
    }

    public bool IsSessionEnabled
    {
      get
      {
        return _isSessionEnabled;
      }
      set
      {
        Set(ref _isSessionEnabled, value);
        RaisePropertyChanged(nameof(SessionDuration));
      }
    }

    [Range(SessionDurationMin, SessionDurationMax,
      ErrorMessage = "Session duration should be a positive number bigger than 29")]
    public int SessionDuration
    {
      get
      {
        return _sessionDuration;
      }
      set
      {
        Set(ref _sessionDuration, value);
        // HasErrors is announced again because the session rule added in the constructor depends
        // on this value.
        RaisePropertyChanged(nameof(HasErrors));
      }
    }

    public bool EncryptPassword
    {
      get
      {
        return _encryptPassword;
      }
      set
      {
        Set(ref _encryptPassword, value);
      }
    }

    [Required(ErrorMessage = "The encryption key should be a non-empty string",
      AllowEmptyStrings = false)]
    public string EncryptionKey
    {
      get
      {
        return _encryptionKey;
      }
      set
      {
        Set(ref _encryptionKey, value);
      }
    }

    public bool IsPasswordSettingsAvailable
    {
      get
      {
        return _isPasswordSettingsAvailable;
      }
    }

    public bool RefreshUsersOnAppLaunch
    {
      get
      {
        return _refreshUsersOnAppLaunch;
      }
      set
      {
        Set(ref _refreshUsersOnAppLaunch, value);
      }
    }

    public bool RefreshUsersOnSMLaunch
    {
      get
      {
        return _refreshUsersOnSMLaunch;
      }
      set
      {
        Set(ref _refreshUsersOnSMLaunch, value);
      }
    }

    public bool ExplicitAuthentication
    {
      get
      {
        return _explicitAuthentication;
      }
    }

    #endregion

    #region Public methods

    public ISecurityOptions ToSecurityOptions()
    {
      // The value starts from its default and goes through SecurityOptionsReset.Reset before any
      // field is set. Fields this method does not assign keep whatever that call leaves.
      var retValue = default(SecurityOptionsValue);
      SecurityOptionsReset.Reset(ref retValue);
      // Disabled toggles are written as 0, the same encoding the constructor reads back as off.
      retValue.FailedLoginAttemptsCount = IsLockOutEnabled ? FailedLoginAttemptsCount : 0;
      retValue.SessionDuration = IsSessionEnabled ? SessionDuration : 0;
      retValue.PasswordHistoryCount = PasswordHistoryCount;
      retValue.PasswordAging = IsAgingEnabled ? PasswordAging : 0;
      retValue.PasswordMinLength = PasswordMinLength;
      retValue.EncryptPassword = EncryptPassword;
      // With encryption off the key is written as an empty string, whatever was entered.
      retValue.EncryptionKey = EncryptPassword ? EncryptionKey : string.Empty;
      retValue.SynchronizeMultipleProcesses = false;
      retValue.AuthenticationControllerAssemblyName = "NormeRex.Security.Plugins.Access";
      retValue.RefreshUsersOnAppLaunch = RefreshUsersOnAppLaunch;
      retValue.RefreshUsersOnSMLaunch = RefreshUsersOnSMLaunch;
      return retValue;
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Returns true when sessions are disabled, so a duration outside 30–3600 counts as an error
    /// only while the session toggle is on. For example, 5000 passes the Range attribute but fails
    /// here.
    /// </summary>
    private bool IsSessionDurationValid()
    {
      if (IsSessionEnabled)
      {
        var sessionDuration = SessionDuration;
        return sessionDuration >= SessionDurationMinOnLogon &&
          sessionDuration <= SessionDurationMaxOnLogon;
      }
      return true;
    }

    private static string GetValidationErrorMessage()
    {
      // Built from the logon bounds, so the message names 30 and 3600 seconds.
      return "Session duration should be in range between " + SessionDurationMinOnLogon +
        " and " + SessionDurationMaxOnLogon + " seconds";
    }

    #endregion
  }
}
