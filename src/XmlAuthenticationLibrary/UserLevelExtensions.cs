/*
 * Converts between the two UserLevel enums by matching member names, returning User whenever no
 * single match exists.
 */
using System;
using System.Linq;
using NormeRex.PlugIns.Interfaces.Security;
using UsersUserLevel = NormeRex.Security.Data.Models.UserLevel;

namespace XmlAuthenticationLibrary
{
  internal static class UserLevelExtensions
  {
    public static UsersUserLevel Map(this UserLevel level)
    {
      try
      {
        // Single throws when no member or more than one shares the name, so such a level lands in
        // the catch and becomes User.
        return
          typeof(UsersUserLevel).GetEnumValues().
            Cast<UsersUserLevel>().Single(v => v.ToString() == level.ToString());
      }
      catch (Exception)
      {
        return UsersUserLevel.User;
      }
    }

    public static UserLevel Map(this UsersUserLevel level)
    {
      try
      {
        return
          typeof(UserLevel).GetEnumValues().
            Cast<UserLevel>().Single(v => v.ToString() == level.ToString());
      }
      catch (Exception)
      {
        return UserLevel.User;
      }
    }
  }
}
