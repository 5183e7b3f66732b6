using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Macro.Desktop
{
    /// <summary>
    /// A macro source providing macros for application context.
    /// </summary>
    /// <remarks>
    /// The initial purpose of this source is providing macros that exist only on desktop applications (not running on server).
    /// </remarks>
    public class SecurityMacroSource : TypedMacroSourceBase
    {
        #region Constants

        private const string NameUserName = "CurrentUser";
        private const string DescriptionUserName = "Logged in username without domain prefix.";
        private const string NameUserFullName = "CurrentUserFullName";

        #endregion Constants

        private readonly ISecurityManagerClient _Security;
        private readonly IWindowsAccounts _Accounts;

        public SecurityMacroSource(
            ISecurityManagerClient security, 
            IWindowsAccounts accounts, 
            ILog log)
            : base(log)
        {
            if (security == null) throw new ArgumentNullException(nameof(security));

            _Security = security;
            _Accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));

            TypesMap[MacroContextTypes.Application] = GetFixed(CreateChildren());
        }

        private ISecurityManagerClient Security => _Security;

        private IWindowsAccounts Accounts => _Accounts;

        private IEnumerable<IMacro> CreateChildren()
        {
            // Evaluated macros call their delegate on use, so the user name reflects whoever is
            // signed in when a template is filled. The full-name macro reuses the user-name
            // description.
            yield return new EvaluatedMacro(NameUserName, DescriptionUserName, GetLoginUserName);
            yield return new EvaluatedMacro(NameUserFullName, DescriptionUserName, GetLoginUserFullName);
        }

        private string GetLoginUserName()
        {
            // With application security disabled, the Windows account is used instead; with it
            // enabled, the application's own login name is returned even if it differs from the
            // Windows user.
            if (!Security.IsEnabled)
                return GetUserNameFromWindowsSecurity();

            return Security.LoggedInUserName;
        }

        private string GetUserNameFromWindowsSecurity()
        {
            string user = WindowsIdentity.GetCurrent().Name;
            // Takes the part after the last backslash, so "DOMAIN\jsmith" becomes "jsmith"; a name
            // without a backslash is returned unchanged.
            return user.Split('\\').Last();
        }

        private string GetLoginUserFullName()
        {
            if (Security.IsEnabled)
                return Security.LoggedInUserFullName;

            // Lookup failures are logged and swallowed so a template still renders; an empty or
            // missing display name also falls through to the account name.
            try
            {
                ISecurityIdentity username = Accounts.GetCurrentUser();
                if (!string.IsNullOrEmpty(username?.DisplayName))
                    return username.DisplayName;
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to retrieve current user UserPrincipal instance.", ex);
            }
            // If ISecurityIdentity doesn't include the First and Last Names of the user,
            // Use the alternative copied from the above Name macro since it is best-effort anyway.
            return GetUserNameFromWindowsSecurity();
        }
    }
}
