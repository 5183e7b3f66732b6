using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace WindowsGroupAuthenticationLibrary
{
    /// <summary>
    /// Runs the code of a using block as the given Windows account (Windows only); disposing it
    /// returns to the process's own account.
    /// </summary>
    public sealed class Impersonation : IDisposable
    {
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        private readonly IntPtr _token;
        private readonly WindowsImpersonationContext _context;

        public Impersonation(string domain, string userName, string password)
        {
            if (!LogonUser(userName, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref _token))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            _context = WindowsIdentity.Impersonate(_token);
        }

        public void Dispose()
        {
            _context.Undo();
            _context.Dispose();
            CloseHandle(_token);
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
