using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Interfaces.Security;
using UsersUser = NormeRex.Security.Data.Models.UsersUser;
using UsersUserRecord = NormeRex.Security.Data.Models.UsersUserRecord;

namespace XmlAuthenticationLibrary
{
  /// <summary>
  /// The settings of one user of the users file; passwords are handed out in plain text.
  /// </summary>
  public class XmlUserSettings : IUserSettings
  {
    private readonly UsersUser _user;
    private readonly Func<string, string> _getPlainPassword;

    public XmlUserSettings(UsersUser user, Func<string, string> getPlainPassword)
    {
      _user = user;
      _getPlainPassword = getPlainPassword;
    }

    public string UserName { get { return _user.UserName; } }
    public string FullName { get { return _user.FullName; } }
    public string Password { get { return _getPlainPassword(_user.Password); } }
    public bool IsEnabled { get { return _user.Enabled; } }
    public bool IsLocked { get { return _user.Locked; } }
    public string Group { get { return _user.Group; } }
    public UserLevel Level { get { return _user.Level.Map(); } }
    public DateTime LastPasswordChange { get { return _user.LastPasswordChange; } }
    public IEnumerable<string> PasswordHistory
    {
      get { return (_user.PasswordHistory ?? new UsersUserRecord[0]).Select(r => _getPlainPassword(r.Password)).ToList(); }
    }
    public string LastLoginAttempt { get { return _user.LastLoginAttempt; } }
    public bool IsPasswordChangeRequired { get { return _user.IsPasswordChangeRequired; } }
  }
}
