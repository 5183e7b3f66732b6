using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace WindowsGroupAuthenticationLibrary
{
    /// <summary>
    /// Checks Windows credentials and membership of the configured Windows groups, and changes
    /// Windows passwords, through the Win32 logon and network APIs (Windows only).
    /// </summary>
    public static class WindowsGroupAuthenticationUtility
    {
        /// <summary> Win32 error codes of a logon; None when the user logged on and is in a group. </summary>
        public enum LogonErrorCode
        {
            None = 0,
            ERROR_MEMBER_NOT_IN_GROUP = 1321,
            ERROR_LOGON_FAILURE = 1326,
            ERROR_ACCOUNT_RESTRICTION = 1327,
            ERROR_PASSWORD_EXPIRED = 1330,
            ERROR_ACCOUNT_DISABLED = 1331,
            ERROR_ACCOUNT_EXPIRED = 1793,
            ERROR_PASSWORD_MUST_CHANGE = 1907,
            ERROR_ACCOUNT_LOCKED_OUT = 1909
        }

        /// <summary> Win32 error codes of NetUserChangePassword. </summary>
        public enum ChangePasswordErrorCode
        {
            None = 0,
            ERROR_ACCESS_DENIED = 5,
            ERROR_INVALID_PASSWORD = 86,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_DOES_NOT_MEET_POLICY = 2245
        }

        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        /// <summary>
        /// Logs the user on and checks that the account belongs to one of the comma-separated
        /// Windows groups.
        /// </summary>
        public static bool AuthenticateUser(string domain, string userName, string password, string windowsGroupsCsv, out LogonErrorCode errorCode)
        {
            IntPtr token = IntPtr.Zero;
            try
            {
                if (!LogonUser(userName, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref token))
                {
                    errorCode = (LogonErrorCode)Marshal.GetLastWin32Error();
                    return false;
                }

                using (var identity = new WindowsIdentity(token))
                {
                    var principal = new WindowsPrincipal(identity);
                    var groups = (windowsGroupsCsv ?? string.Empty).Split(',');
                    errorCode = groups.Any(g => g.Length > 0 && principal.IsInRole(g))
                                    ? LogonErrorCode.None
                                    : LogonErrorCode.ERROR_MEMBER_NOT_IN_GROUP;
                    return errorCode == LogonErrorCode.None;
                }
            }
            finally
            {
                if (token != IntPtr.Zero) CloseHandle(token);
            }
        }

        public static string GetAuthenticateUserErrorMessage(LogonErrorCode errorCode)
        {
            switch (errorCode)
            {
                case LogonErrorCode.None: return null;
                case LogonErrorCode.ERROR_MEMBER_NOT_IN_GROUP: return "The user is not a member of the Windows group allowed to log in.";
                case LogonErrorCode.ERROR_LOGON_FAILURE: return "The credentials are not correct.";
                case LogonErrorCode.ERROR_ACCOUNT_RESTRICTION: return "Account restrictions prevent this user from logging in.";
                case LogonErrorCode.ERROR_PASSWORD_EXPIRED: return "The password has expired.";
                case LogonErrorCode.ERROR_ACCOUNT_DISABLED: return "Your account is disabled.";
                case LogonErrorCode.ERROR_ACCOUNT_EXPIRED: return "Your account has expired.";
                case LogonErrorCode.ERROR_PASSWORD_MUST_CHANGE: return "The password must be changed.";
                case LogonErrorCode.ERROR_ACCOUNT_LOCKED_OUT: return "Your account is locked out.";
                default: return "LogIn attempt failed. Error code: " + (int)errorCode;
            }
        }

        /// <summary> Changes the password; a domain of "." is the local machine. </summary>
        public static bool ChangePassword(string domain, string userName, string oldPassword, string newPassword, out ChangePasswordErrorCode errorCode)
        {
            errorCode = NetUserChangePassword(domain == "." ? null : domain, userName, oldPassword, newPassword);
            return errorCode == ChangePasswordErrorCode.None;
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern ChangePasswordErrorCode NetUserChangePassword(string domainname, string username, string oldpassword, string newpassword);
    }
}
