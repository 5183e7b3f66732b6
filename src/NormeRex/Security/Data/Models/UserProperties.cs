using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.Data.Models
{
    /// <summary>
    /// The properties of a system account as an identity. A limited one knows only the account's id, name and
    /// domain (no display name or disabled state).
    /// </summary>
    public class UserProperties : ISecurityIdentity
    {
        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Domain { get; private set; }

        public string DisplayName { get; private set; }

        public bool HasExtendedProps { get; private set; }

        public bool IsDisabled { get; private set; }

        public bool IsVirtual { get; private set; }

        public static UserProperties Limited(string id, string name, string domain)
        {
            return new UserProperties { Id = id, Name = name, Domain = domain };
        }

        public override string ToString()
        {
            return string.Concat(Domain, ";", Name, ";", Id);
        }

        /// <summary> An account known with its directory properties (UserBuilder: a disabled user reported as such). </summary>
        public static UserProperties Complete(string id, string name, string domain, string displayName, bool isDisabled)
        {
            return new UserProperties { Id = id, Name = name, Domain = domain, DisplayName = displayName, HasExtendedProps = true, IsDisabled = isDisabled };
        }

        /// <summary> An identity with no system account behind it and no domain (WindowsUsersGateway's autologin account). </summary>
        public static UserProperties Virtual(string id, string name, string displayName)
        {
            return new UserProperties { Id = id, Name = name, DisplayName = displayName, HasExtendedProps = true, IsVirtual = true };
        }
    }
}
