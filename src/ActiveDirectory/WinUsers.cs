/*
 * Maps Windows account names to SID strings and SIDs back to identity names. GetUserSid parses the
 * name, empties a local domain, translates the account through NTAccount, then resolves that SID
 * back to a name and returns the SID only when the name equals the input. Reverse lookup tries the
 * .NET Translate path first and falls back to a LookupAccountSid P/Invoke. Lookup failures are
 * caught, logged and turned into null rather than thrown.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace ActiveDirectory
{
    /// <summary>
    /// Interop to convert directory information of a user into ILWinUser.
    /// </summary>
    // ReSharper disable once CheckNamespace
    internal class WinUsers : IWinUsers
    {
        /// <summary>
        /// Win32 success value; the interop lookup treats any other error code as failure.
        /// </summary>
        private const int NoError = 0;

        private readonly ILog _log;

        public WinUsers(ILog log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            _log = log;
        }

        private ILog Log => _log;

        public string GetUserSid(string identityName)
        {
            if (Str.E(identityName))
            {
                return null;
            }

            string domain;
            string account;
            Identity.ParseIdentityName(identityName, out account, out domain);

            // A local context gets an empty domain, so NTAccount is built from the bare account
            // name.
            domain = WinContext.IsContextLocal(domain)
                     ? string.Empty
                     : domain;

            string sid = TranslateAccountIntoSid(account, domain);

            // If the forward translation failed, sid is null and so is this name; both exits below
            // then return null.
            string identityNameBySid = GetUserIdentityNameBySid(sid);

            // An user could be removed from AD, so it is still buffered and not removed from the database.
            // We are checking whether even though SID exists, it is still not connected to the current identity name,
            // so the account should be marked as deleted.
            var translatedIdentityName = new UserIdentity(identityName, ".");
            UserIdentity newUserIdentity = new UserIdentity(identityNameBySid, ".");

            // Both names are wrapped with "." as the second argument, so the check uses
            // UserIdentity equality rather than raw string equality.
            if (!translatedIdentityName.Equals(newUserIdentity))
            {
                return null;
            }

            return sid;
        }

        private string TranslateAccountIntoSid(string account, string domain)
        {
            Log.Debug("GetUserSid('" + account + "', '" + domain + "')", null);
            var securityIdentifier = TranslateAccountIntoIdentity(account, domain);

            if (securityIdentifier == null)
            {
                return null;
            }

            return securityIdentifier.Value;
        }

        private SecurityIdentifier TranslateAccountIntoIdentity(string account, string domain)
        {
            Log.Debug("TranslateAccountIntoIdentity('" + account + "', '" + domain + "')", null);

            if (String.IsNullOrEmpty(account))
            {
                return null;
            }

            try
            {
                var uid = new NTAccount(domain, account);
                // Translate throws when the account cannot be mapped; the catch turns that into
                // null.
                return (SecurityIdentifier)uid.Translate(typeof(SecurityIdentifier));
            }
            catch (Exception ex)
            {
                Log.Info("Unable to translate account '" + domain + "'\\'" + account + "' into SecurityIdentifier.", ex);
                return null;
            }
        }

        public string GetUserIdentityNameBySid(string sid)
        {
            if (string.IsNullOrEmpty(sid))
            {
                return null;
            }

            // The P/Invoke path runs only when the .NET path returns null, which includes after it
            // caught an exception.
            return GetUserIdentityNameBySidFromWindows(sid) ?? LookupIdentityName(sid);
        }

        /// <summary>
        /// Method that uses .NET Framework
        /// </summary>
        private string GetUserIdentityNameBySidFromWindows(string sid)
        {
            try
            {
                IdentityReference identity = new SecurityIdentifier(sid).Translate(typeof(NTAccount));
                string accountName = identity?.ToString();

                string account;
                string domain;
                // Splits and rejoins the translated DOMAIN\name so the result has the same shape
                // as names built by the fallback.
                Identity.ParseIdentityName(accountName, out account, out domain);
                return Identity.GetIdentityName(account, domain);
            }
            catch (Exception ex)
            {
                Log.Error("`GetUserIdentityNameBySid(" + sid + ")` failed.", ex);
                return null;
            }
        }

        /// <summary>
        /// Method that uses PInvoke
        /// </summary>
        private string LookupIdentityName(string sid)
        {
            Log.Debug("WinUsers.LookupIdentityName("+ sid + ")", null);
            try
            {
                var identityName = InternalLookupIdentityName(sid);
                Log.Debug("<-" + identityName, null);
                return identityName;
            }
            catch (Exception ex)
            {
                Log.Error("LookupIdentityName has failed.", ex);
                return null;
            }
        }

        private string InternalLookupIdentityName(string sid)
        {
            // Both buffers hold 255 characters and their counts are passed by ref as buffer sizes;
            // a longer name or domain makes the call fail and null is returned.
            var nameMaxChars = 255;

            // LookupAccountSid uses StringBuilder to return the name.
            var name = new System.Text.StringBuilder(nameMaxChars);
            var cchName = (uint)nameMaxChars;

            var referencedDomainName = new System.Text.StringBuilder(nameMaxChars);
            var cchReferencedDomainName = (uint)nameMaxChars;
            var sidUser = new SecurityIdentifier(sid);
            var binarySid = new byte[sidUser.BinaryLength];
            // LookupAccountSid takes the binary SID, so the string is parsed and copied into an
            // array sized by BinaryLength; a malformed string throws here and LookupIdentityName
            // logs it.
            sidUser.GetBinaryForm(binarySid, 0);

            int error = NoError;
            WinIdentity.SID_NAME_USE sidUse;
            // A null system name asks the local machine; the last Win32 error is read only when
            // the call reports failure.
            if (!WinIdentity.LookupAccountSid(null, binarySid, name, ref cchName, referencedDomainName, ref cchReferencedDomainName, out sidUse))
            {
                error = Marshal.GetLastWin32Error();
            }

            if (error != NoError)
            {
                return null;
            }

            return Identity.GetIdentityName(name.ToString(), referencedDomainName.ToString());
        }
    }
}
