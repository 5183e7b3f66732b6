/*
 * Returns true only when all eight listed properties of two user settings match, comparing each
 * with ==. A null argument throws before any comparison. Group and Level use whatever == their
 * types define.
 */
using NormeRex.Common;
using NormeRex.Security.Data.Interfaces;

namespace App.Archiving
{
    internal static class UserSettingsComparer
    {
        internal static bool AreSettingsEqual(IUserSettings user, IUserSettings other)
        {
            return user.UserName == other.UserName &&
                   user.UserId == other.UserId &&
                   user.FullName == other.FullName &&
                   user.CustomFullName == other.CustomFullName &&
                   user.IsEnabled == other.IsEnabled &&
                   user.IsLocked == other.IsLocked &&
                   user.Group == other.Group &&
                   user.Level == other.Level;
        }
    }
}
