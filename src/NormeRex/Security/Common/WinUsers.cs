using System.DirectoryServices.AccountManagement;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// The Windows accounts as the desktop reads them without a container.
    /// </summary>
    public static partial class WinUsers
    {
        /// <summary>
        /// The account of the thread's user (its display name is the user's full name); throws where
        /// the account cannot be looked up.
        /// </summary>
        public static UserPrincipal CurrentUser => UserPrincipal.Current;
    }
}
