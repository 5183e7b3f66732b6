namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface to system user identity.
    /// </summary>
    public interface ISecurityIdentity
    {
        /// <summary>
        /// Account name without the domain.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Domain or machine name that qualifies Name.
        /// </summary>
        string Domain { get; }

        /// <summary>
        /// Returns full name for user
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Account identifier as a string.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// True when extra directory properties such as DisplayName are available.
        /// </summary>
        bool HasExtendedProps { get; }

        /// <summary>
        /// True when the account is disabled.
        /// </summary>
        bool IsDisabled { get; }

        /// <summary>
        /// True when the identity has no real system account behind it.
        /// </summary>
        bool IsVirtual { get; }
    }
}
