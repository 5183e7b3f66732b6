/*
 * Settable data holder for an account identity built by the Active Directory lookups; IsVirtual is
 * fixed at false.
 */
using NormeRex.Security.Data.Interfaces;

namespace ActiveDirectory
{
    internal class SecurityIdentity : ISecurityIdentity
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Domain { get; set; }
        public string DisplayName { get; set; }
        public bool HasExtendedProps { get; set; }
        public bool IsDisabled { get; set; }

        public bool IsVirtual { get { return false; } }

        public override string ToString()
        {
            // Gives, for example, "CORP;user1;42; DisplayName: 'User One'; IsDisabled: False
            // (HasExtendedProps: True)"; null parts become empty.
            return string.Concat
            (
                Domain, ";", Name, ";", Id,
                "; DisplayName: '", DisplayName, "'; ",
                string.Format("{0}: {1} ", "IsDisabled", IsDisabled),
                string.Format("({0}: {1})", "HasExtendedProps", HasExtendedProps)
            );
        }
    }
}
