/*
 * Reports whether the current Windows user is an administrator through ISystemContext, delegating
 * to WinIdentity.
 */
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Common;

namespace App.FolderSecurity
{
    class WindowsSystemContext : ISystemContext
    {
        /// <summary>
        /// Expression-bodied, so WinIdentity.IsWinAdmin() runs again on every read instead of being
        /// cached.
        /// </summary>
        public bool IsCurrentUserWinAdmin => WinIdentity.IsWinAdmin();
    }
}
