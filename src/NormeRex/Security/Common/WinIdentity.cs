using System.Security.Principal;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// The Windows account the process runs under.
    /// </summary>
    public static class WinIdentity
    {
        /// <summary>
        /// Whether the current Windows user is an administrator of the machine (in the built-in
        /// Administrators role); read anew on every call.
        /// </summary>
        public static bool IsWinAdmin()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
