/*
 * Checks Windows credentials and changes passwords through native calls, and turns the Win32 error
 * codes into LogonResult and ChangePasswordResult values with user-facing messages.
 * AuthenticateUser attempts a logon and releases any token at once, so only the outcome is kept.
 * Expired or must-change passwords produce a separate result rather than a failure. ChangePassword
 * rewrites the domain taken from the identity name before the native password change.
 */
using System;
using System.Runtime.InteropServices;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common.AD
{
    public class AccountAuthentication : IAccountAuthentication
    {
        public LogonResult AuthenticateUser(string domain, string userName, string password)
        {
            IntPtr token = IntPtr.Zero;

            // A returned token means success; otherwise the outcome is read from the last Win32 error.
            NativeMethods.LogonUser(userName, domain, password, 2, 0, ref token);

            // GetLastWin32Error is read right after LogonUser, before another native call can
            // overwrite the thread's last error.
            var lastError = token != IntPtr.Zero
                ? NativeMethods.LogonErrorCode.ERROR_SUCCESS
                : (NativeMethods.LogonErrorCode)Marshal.GetLastWin32Error();

            // The token is needed only to prove the logon, so it is closed at once and no handle
            // is kept.
            if (token != IntPtr.Zero) NativeMethods.CloseHandle(token);

            return CreateResultBy(lastError);
        }

        private LogonResult CreateResultBy(NativeMethods.LogonErrorCode errorCode)
        {
            switch (errorCode)
            {
                case NativeMethods.LogonErrorCode.ERROR_SUCCESS: return LogonResult.Success;

                // Both expiry codes yield PasswordExpired, which still marks the credentials as
                // valid.
                case NativeMethods.LogonErrorCode.ERROR_PASSWORD_EXPIRED:
                case NativeMethods.LogonErrorCode.ERROR_PASSWORD_MUST_CHANGE: 
                    return LogonResult.PasswordExpired;

                default: return LogonResult.Error(ErrorMessage(errorCode));
            }
        }

        private string ErrorMessage(NativeMethods.LogonErrorCode errorCode)
        {
            switch (errorCode)
            {
                case NativeMethods.LogonErrorCode.ERROR_LOGON_FAILURE: return "The credentials are not correct."; // Error: 1326
                case NativeMethods.LogonErrorCode.ERROR_ACCOUNT_DISABLED: return "Your account is disabled."; // Error: 1331
                case NativeMethods.LogonErrorCode.ERROR_ACCOUNT_LOCKED_OUT: return "Your account is locked out."; // Error: 1909
                case NativeMethods.LogonErrorCode.ERROR_ACCOUNT_EXPIRED: return "Your account has expired."; // Error: 1793

                // Any other code falls back to the enum member's name, or to the bare number when
                // the code has no named member.
                default: return $"{errorCode}";
            }
        }

        public ChangePasswordResult ChangePassword(string userIdentityName, string oldPassword, string newPassword)
        {
            // User and domain both come from the single identity name; only the domain is
            // rewritten before the native call.
            Identity.ParseIdentityName(userIdentityName, out string usr, out string dom);
            dom = WinContext.GetExtendedDomainName(dom);

            var errorCode = NativeMethods.NetUserChangePassword(dom, usr, oldPassword, newPassword);
            
            if (errorCode == NativeMethods.ChangePasswordErrorCode.ERROR_SUCCESS) 
                return ChangePasswordResult.Success;
                    
            // The argument's enum type selects the static overload, so logon codes and
            // password-change codes use separate message tables.
            return ChangePasswordResult.Error(ErrorMessage(errorCode));
        }

        private static string ErrorMessage(NativeMethods.ChangePasswordErrorCode errorCode)
        {
            switch (errorCode)
            {
                case NativeMethods.ChangePasswordErrorCode.ERROR_ACCESS_DENIED:
                    return "You don't have privilege to change your password. Contact your system administrator for assistance.";

                case NativeMethods.ChangePasswordErrorCode.ERROR_INVALID_PASSWORD:
                    return "The specified current password is not correct. Please try again.";

                case NativeMethods.ChangePasswordErrorCode.ERROR_DOES_NOT_MEET_POLICY:
                    return "The offered password does not meet the system security policy. Please try again.";

                // An invalid parameter gets the same generic message as any unknown code, and that
                // message includes the code.
                case NativeMethods.ChangePasswordErrorCode.ERROR_INVALID_PARAMETER:
                default: return $"An internal system error occurred during the operation ({errorCode}). The password was not changed.";
            }
        }
    }
}
