using System.DirectoryServices.AccountManagement;

using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.Common.AD
{
    /// <summary>
    /// An account principal as an identity. The values are read when it is made, since the principal is disposed
    /// after wrapping.
    /// </summary>
    public class PrincipalIdentity : ISecurityIdentity
    {
        public PrincipalIdentity(Principal principal)
        {
            Id = principal.Sid?.Value;
            Name = principal.SamAccountName;
            Domain = principal.Context?.Name;
            DisplayName = principal.DisplayName;
            IsDisabled = (principal as AuthenticablePrincipal)?.Enabled == false;
            HasExtendedProps = true;
        }

        public string Id { get; }

        public string Name { get; }

        public string Domain { get; }

        public string DisplayName { get; }

        public bool HasExtendedProps { get; }

        public bool IsDisabled { get; }

        public bool IsVirtual => false;

        public override string ToString()
        {
            return string.Concat(Domain, ";", Name, ";", Id, "; DisplayName: '", DisplayName, "'");
        }
    }
}
