using System;

namespace NormeRex.Security.Data.Models
{
    /// <summary> Tells local (machine) domains from network ones. </summary>
    public static class WinContext
    {
        /// <summary> An empty domain, "." or the name of this machine is the local context. </summary>
        public static bool IsContextLocal(string domain)
        {
            return string.IsNullOrEmpty(domain) || domain == "."
                || string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary> The local context as ".", any other domain unchanged. </summary>
        public static string GetUnifiedDomainName(string domain)
        {
            return IsContextLocal(domain) ? "." : domain;
        }

        /// <summary> The local context as the machine name, any other domain unchanged. </summary>
        public static string GetExtendedDomainName(string domain)
        {
            return IsContextLocal(domain) ? Environment.MachineName : domain;
        }

        public static bool AreDomainsEqual(string first, string second)
        {
            return string.Equals(GetUnifiedDomainName(first), GetUnifiedDomainName(second), StringComparison.OrdinalIgnoreCase);
        }
    }
}
