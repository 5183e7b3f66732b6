/*
 * Mutable copy of a user's settings, so a record can be changed field by field while the source
 * IUserSettings stays untouched.
 */
using System;
using System.Collections.Generic;
using NormeRex.PlugIns.Interfaces.Security;

namespace XmlAuthenticationLibrary
{

  public class EditableUserSettings : IUserSettings
  {
    public string UserName { get; set; }
    public string FullName { get; set; }
    public string Password { get; set; }
    public bool IsEnabled { get; set; }
    public bool IsLocked { get; set; }
    public string Group { get; set; }
    public UserLevel Level{ get; set; }
    public DateTime LastPasswordChange { get; set; }
    public IEnumerable<string> PasswordHistory { get; set; }
    public string LastLoginAttempt { get; set; }
    public bool IsPasswordChangeRequired { get; set; }

    /// <summary>
    /// Leaves every property at its default, so PasswordHistory starts out null.
    /// </summary>
    public EditableUserSettings()
    {
    }

    public EditableUserSettings(IUserSettings original)
    {
      UserName = original.UserName;
      FullName = original.FullName;
      Password = original.Password;
      IsEnabled = original.IsEnabled;
      IsLocked = original.IsLocked;
      Group = original.Group;
      Level = original.Level;
      LastPasswordChange = original.LastPasswordChange;
      // Builds a new list from the source's history, so adding to or removing from the copy's
      // history leaves the source sequence unchanged; a null source history makes the List
      // constructor throw.
      PasswordHistory = new List<string>(original.PasswordHistory);
      LastLoginAttempt = original.LastLoginAttempt;
      IsPasswordChangeRequired = original.IsPasswordChangeRequired;
    }
  }
}
