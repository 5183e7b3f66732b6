/*
 * Shows one user's settings for display, with the name of their permission group looked up once,
 * when the view model is created. Create asks the authorisation service for the group and passes
 * its name, or "None" if no group is found, to the private constructor. All other properties read
 * from the wrapped settings.
 */
using System;
using GalaSoft.MvvmLight;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.UserManagement.ViewModels
{
  public class UserViewModel : ViewModelBase
  {
    private readonly IUserSettings _settings;
    private readonly string _groupName;

    private UserViewModel(IUserSettings settings, string permissionGroupName)
    {
      if (settings == null)
      {
        throw new ArgumentNullException(nameof(settings));
      }

      // Later reads go through this new UserSettings built from the caller's settings, not through
      // the object that was passed in.
      _settings = new UserSettings(settings);
      _groupName = permissionGroupName;
    }

    private IUserSettings Settings => _settings;

    public string UserId => Settings.UserId;

    public string UserName => Settings.UserName;

    public bool IsUndefined => UserIds.IsTempId(UserId);

    private string FullName => Settings.FullName;

    private string CustomFullName => Settings.CustomFullName;

    public string SummaryFullName
    {
      get
      {
        // A non-empty custom name takes precedence. A null or empty one falls back to FullName;
        // for example, CustomFullName "" with FullName "A B" gives "A B".
        if (!string.IsNullOrEmpty(CustomFullName))
        {
          return CustomFullName;
        }

        return FullName;
      }
    }

    public bool IsLocked => Settings.IsLocked;

    public bool IsEnabled => Settings.IsEnabled;

    public string GroupId => Settings.Group;

    public string GroupName => _groupName;

    public UserLevel Level => Settings.Level;

    public static UserViewModel Create(IUserSettings settings, Data.Interfaces.IAuthorisation groupManagement)
    {
      if (settings == null)
      {
        throw new ArgumentNullException(nameof(settings));
      }

      var group = groupManagement.GetAuthorisationGroupDetails(settings.Group);
      var groupName = group != null ? group.Name : "None";

      return new UserViewModel(settings, groupName);
    }

    public UserSettings GetSettings()
    {
      // Each call returns a new UserSettings built from the held settings, so callers get a
      // different object from the one this view model reads.
      return new UserSettings(Settings);
    }
  }
}
