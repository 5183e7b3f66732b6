/*
 * Looks up, validates and creates Windows accounts through
 * System.DirectoryServices.AccountManagement and returns them as ISecurityIdentity values. Each
 * public method opens its own PrincipalContext, either through the base CreateContext or directly
 * for machine and domain contexts. It runs one lookup or change and disposes the context before
 * returning, so principals are wrapped with WrapPrincipal while still live. Lookups go through
 * FindIdentity, which matches by SAM account name or SID, or through FindIdentityWithSearcher, a
 * query-by-example on SamAccountName. Both helpers log any exception and return null.
 */
using System;
using System.DirectoryServices.AccountManagement;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Common.AD;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;

namespace ActiveDirectory
{
    internal class ActiveDirectoryAccountFunctions : AccountFunctionsBase
    {
        public ActiveDirectoryAccountFunctions(ILog log) : base(log)
        {
        }

        public ISecurityIdentity FindBySamAccountName(string name, UserCredentials? credentials = null)
        {
            // An empty name, as judged by E(), returns null before any context is opened.
            if (name.E()) return null;

            // UserIdentity is built only to get the domain for the context; the full name, not its
            // user part, is what the lookup receives.
            var info = new UserIdentity(name, ".");

            using (var ctx = CreateContext(info.Domain, credentials))
            {
                return FindIdentity(name, IdentityType.SamAccountName, ctx);
            }
        }

        public ISecurityIdentity FindUserIdentity(string name, UserCredentials? credentials = null)
        {
            // There is no empty-name guard here, and only info.UserName reaches the searcher, so
            // the domain part only selects the context.
            var info = new UserIdentity(name, ".");

            using (var ctx = CreateContext(info.Domain, credentials))
            {
                var principal = FindIdentityWithSearcher(info.UserName, ctx);

                try
                {
                    // A principal that is not a UserPrincipal becomes null here, and the finally
                    // block still disposes the original.
                    return WrapPrincipal(principal as UserPrincipal);
                }
                finally
                {
                    principal?.Dispose();
                }
            }
        }

        public ISecurityIdentity FindBySid(string sid, string domain, UserCredentials? credentials = null)
        {
            if (sid.E()) return null;

            // The domain is passed in explicitly rather than parsed from a name.
            using (var ctx = CreateContext(domain, credentials))
            {
                return FindIdentity(sid, IdentityType.Sid, ctx);
            }
        }

        public bool ValidateCredentials(UserCredentials credentials)
        {
            // Local domains are validated against the machine's account store; any other name
            // opens a domain context.
            using (var ctx = WinContext.IsContextLocal(credentials.Domain)
                   ? new PrincipalContext(ContextType.Machine)
                   : new PrincipalContext(ContextType.Domain, credentials.Domain))
            {
                return ctx.ValidateCredentials(credentials.UserName, credentials.Password);
            }
        }

        public bool IsDomainRecognized(string domain)
        {
            try
            {
                // Opening a domain context is the test itself: if the constructor throws, the
                // catch turns every exception into false.
                using (var ctx = new PrincipalContext(ContextType.Domain, domain))
                {
                    Log.Debug("Recognized domain: " + ctx.Name);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Debug("Failed to recognize domain name " + domain + ".", ex);
                return false;
            }
        }

        public ISecurityIdentity GetOrCreateLocalUser(string userName, string password, string displayName)
        {
            using (var ctx = new PrincipalContext(ContextType.Machine))
            {
                using (var user = GetOrCreateAccount(ctx, userName, password, displayName))
                {
                    return WrapPrincipal(user);
                }
            }
        }

        private UserPrincipal GetOrCreateAccount(PrincipalContext ctx, string userName, string password, string displayName)
        {
            // An existing account only receives the new password; its description and password
            // flags stay as they are.
            var user = FindIdentityWithSearcher(userName, ctx) as UserPrincipal;

            if (user != null)
            {
                user.SetPassword(password);
            }
            else
            {
                // The new account is created enabled and saved once so it exists in the store; the
                // Save below persists the description and flags set afterwards.
                user = new UserPrincipal(ctx, userName, password, true);
                user.Save();
                user.Description = displayName;
                user.PasswordNotRequired = false;
                user.PasswordNeverExpires = true;
                user.UserCannotChangePassword = true;
            }

            user.Save();
            // The caller owns the returned principal and must dispose it, as GetOrCreateLocalUser
            // does.
            return user;
        }

        private Principal FindIdentityWithSearcher(string name, PrincipalContext ctx)
        {
            Log.Debug(string.Format("{0}.{1}({2}, {3} {4})", 
                "UserPrincipalFunctions", nameof(FindIdentityWithSearcher), name, ctx.ContextType, ctx.Name));

            try
            {
                // The SamAccountName-only principal is a query-by-example filter, and FindOne
                // returns the first match or null. The filter and searcher are disposed here, but
                // the returned principal is left for the caller.
                using (var principal = new UserPrincipal(ctx) { SamAccountName = name })
                using (var searcher = new PrincipalSearcher(principal))
                {
                    return searcher.FindOne();
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged and reported as not found, so a lookup error looks the
                // same as a missing account.
                Log.Info("FindIdentityWithSearcher - identity not found.", ex);
                return null;
            }
        }

        private ISecurityIdentity FindIdentity(string value, IdentityType type, PrincipalContext ctx)
        {
            Log.Debug(string.Format("{0}.{1}({2}, {3}, {4}; {5})", 
                GetType(), nameof(FindIdentity), value, type, ctx.ContextType, ctx.UserName));

            try
            {
                // FindByIdentity returns null when nothing matches and throws when several
                // principals match; the catch turns such exceptions into null.
                using (var user = UserPrincipal.FindByIdentity(ctx, type, value))
                {
                    return WrapPrincipal(user);
                }
            }
            catch (Exception ex)
            {
                Log.Info("FindIdentity - identity not found.", ex);
                return null;
            }
        }
    }
}
