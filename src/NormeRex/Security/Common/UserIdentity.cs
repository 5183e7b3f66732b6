using System;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// Immutable Windows identity split into a domain and a user name. Equality compares domains
    /// through WinContext and user names through Str.Cmpi.
    /// </summary>
    public readonly struct UserIdentity : IEquatable<UserIdentity>
    {
        /// <summary>
        /// Rejects names made only of dots or whitespace, names ending in whitespace, and the
        /// listed reserved characters.
        /// </summary>
        public const string UserNameRegex = @"^(?![\.\s]+$)[^\<\>\+\=\;\,\?\*\@\[\]\:\|\""\\\/\t\n\r]+(?<!\s)$";
        /// <summary>
        /// 1 to 15 characters with no whitespace or listed punctuation, and not made only of dots,
        /// digits, spaces or hyphens.
        /// </summary>
        public const string DomainRegex = @"^(?![\.\d\s\-]+$)[^\`\~\!\@\#\$\%\^\&\*\(\)\=\+_\[\]\{\}\\\/\|\;\:\'\""\,\<\>\?\s]{1,15}$";
        /// <summary>
        /// Optional "domain\" or "domain/" prefix, where "." may stand for the domain, followed by
        /// a name under the UserNameRegex rules.
        /// </summary>
        public const string IdentityRegex = @"^((?<domain>((?![\.\d\s\-]+$)[^\`\~\!\@\#\$\%\^\&\*\(\)\=\+_\[\]\{\}\\\/\|\;\:\'\""\,\<\>\?\s]{1,15})|(\.))[\\\/])?(?<name>(?![\.\s]+$)[^\<\>\+\=\;\,\?\*@\[\]\:\|\""\\\/\t\n\r]+)$";
        
        private readonly string domain;
        private readonly string userName;
        private readonly string defaultDomain;

        /// <summary>
        /// The default domain is unified first, because a parsed domain that is empty falls back to
        /// it and then goes through the same unification.
        /// </summary>
        public UserIdentity(string identityName, string defaultDomain = ".")
        {
            this.defaultDomain = WinContext.GetUnifiedDomainName(defaultDomain);

            Identity.ParseIdentityName(identityName, out var parsedUserName, out var parsedDomain);
            userName = parsedUserName;
            domain = parsedDomain;

            // Str.E decides whether the parsed domain counts as absent.
            if (Str.E(Domain)) 
                domain = DefaultDomain;

            domain = WinContext.GetUnifiedDomainName(Domain);
        }

        // -------------------- Properties ------------------

        /// <summary>
        /// The domain name for this identity.
        /// </summary>
        public string Domain => domain;

        /// <summary>
        /// The full domain name for this identity.
        /// This is the same as Domain property, unless the domain is local to the machine. In this case, the local machine
        /// name is used and returned.
        /// </summary>
        public string FullDomainName =>
            WinContext.IsContextLocal(Domain)
                ? Environment.MachineName
                : Domain;

        /// <summary>
        /// User name portion of identity.
        /// </summary>
        public string UserName => userName;

        /// <summary>
        /// The default domain name for this instance.
        /// </summary>
        public string DefaultDomain => defaultDomain;

        /// <summary>
        /// Built from the stored parts together with DefaultDomain.
        /// </summary>
        public string IdentityName => Identity.GetIdentityName(UserName, Domain, DefaultDomain);

        // ------------------ Public methods -----------------
        public bool Equals(UserIdentity other)
        {
            // The domain check runs first, so identities in different domains never reach the name
            // comparison.
            if (!WinContext.AreDomainsEqual(Domain, other.Domain))
                return false;
            return Str.Cmpi(UserName, other.UserName);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is UserIdentity id))
                return false;
            return Equals(id);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // 397 is an odd multiplier that mixes the domain hash with the user name hash.
                // unchecked lets the product wrap on overflow instead of throwing.
                return ((Domain != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Domain) : 0) * 397) ^ (UserName != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(UserName) : 0);
            }
        }

        public static bool operator ==(UserIdentity left, UserIdentity right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(UserIdentity left, UserIdentity right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        { return IdentityName;}
    }
}
