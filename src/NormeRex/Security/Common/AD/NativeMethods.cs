using System;
using System.Runtime.InteropServices;

namespace NormeRex.Security.Common.AD
{
    /// <summary> Win32 logon and password-change calls used by <see cref="AccountAuthentication"/>. </summary>
    internal static class NativeMethods
    {
        /// <summary> Win32 error codes that LogonUser leaves as the last error. </summary>
        internal enum LogonErrorCode
        {
            ERROR_SUCCESS = 0,
            ERROR_LOGON_FAILURE = 1326,
            ERROR_ACCOUNT_RESTRICTION = 1327,
            ERROR_PASSWORD_EXPIRED = 1330,
            ERROR_ACCOUNT_DISABLED = 1331,
            ERROR_ACCOUNT_LOCKED_OUT = 1909,
            ERROR_ACCOUNT_EXPIRED = 1793,
            ERROR_PASSWORD_MUST_CHANGE = 1907
        }

        /// <summary> Codes returned by NetUserChangePassword. </summary>
        internal enum ChangePasswordErrorCode
        {
            ERROR_SUCCESS = 0,
            ERROR_ACCESS_DENIED = 5,
            ERROR_INVALID_PASSWORD = 86,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_DOES_NOT_MEET_POLICY = 2245
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern ChangePasswordErrorCode NetUserChangePassword(string domainname, string username, string oldpassword, string newpassword);

        /// <summary> The userAccountControl flags of a directory account's UserFlags property. </summary>
        [Flags]
        internal enum UserFlags
        {
            AccountDisable = 0x0002
        }
    }
}
