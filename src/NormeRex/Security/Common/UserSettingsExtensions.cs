/*
 * Derives a display name from user settings. The full name is used, with a non-empty custom name
 * taking precedence over the stored one.
 */
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common
{
    public static class UserSettingsExtensions
    {
        public static string GetDisplayName(this IUserSettings settings)
        {
            var fullName = settings.GetFullName();
            if (!Str.E(fullName))
                return fullName;

            // Falls back to the first out value of ParseIdentityName, which is the one
            // UserIdentity's constructor stores as the user name.
            Identity.ParseIdentityName(settings.UserName, out var dom, out var user);
            return dom;
        }

        public static string GetFullName(this IUserSettings settings)
        {
            return string.IsNullOrEmpty(settings.CustomFullName)
                ? settings.FullName
                : settings.CustomFullName;
        }
    }
}
