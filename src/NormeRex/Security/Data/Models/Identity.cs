using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.Data.Models
{
    /// <summary> Identity names: "DOMAIN\user", or the plain user name where there is no domain. </summary>
    public static class Identity
    {
        /// <summary> Splits "DOMAIN\user" or "user@domain"; a plain name gives an empty domain. </summary>
        public static void ParseIdentityName(string identityName, out string userName, out string domain)
        {
            identityName = identityName ?? string.Empty;
            var slash = identityName.IndexOf('\\');
            if (slash >= 0)
            {
                domain = identityName.Substring(0, slash);
                userName = identityName.Substring(slash + 1);
                return;
            }

            var at = identityName.IndexOf('@');
            if (at >= 0)
            {
                userName = identityName.Substring(0, at);
                domain = identityName.Substring(at + 1);
                return;
            }

            userName = identityName;
            domain = string.Empty;
        }

        public static string GetIdentityName(string userName, string domain)
        {
            return string.IsNullOrEmpty(domain) ? userName : domain + "\\" + userName;
        }

        /// <summary> A name without domain is taken to be of the default domain. </summary>
        public static string GetIdentityName(string userName, string domain, string defaultDomain)
        {
            return GetIdentityName(userName, string.IsNullOrEmpty(domain) ? defaultDomain : domain);
        }

        public static string GetIdentityName(ISecurityIdentity identity, string defaultDomain)
        {
            return GetIdentityName(identity.Name, identity.Domain, defaultDomain);
        }

        /// <summary> The name in the "DOMAIN\user" form, from either form; a name without domain keeps none, or takes the default domain. </summary>
        public static string CorrectIdentityName(string identityName, string defaultDomain = null)
        {
            ParseIdentityName(identityName, out var userName, out var domain);
            return GetIdentityName(userName, domain, defaultDomain);
        }

        /// <summary> The user name of an identity name, without its domain; null for null. </summary>
        public static string GetUserName(string identityName)
        {
            if (identityName == null)
                return null;

            ParseIdentityName(identityName, out var userName, out _);
            return userName;
        }

        /// <summary>
        /// A user of this machine: a name without a domain, or one whose domain is the machine's
        /// name (or "."); any other domain makes it a domain user.
        /// </summary>
        public static bool IsLocalUser(string identityName)
        {
            ParseIdentityName(identityName, out _, out var domain);
            return string.IsNullOrEmpty(domain) || domain == "." || string.Equals(domain, System.Environment.MachineName, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
