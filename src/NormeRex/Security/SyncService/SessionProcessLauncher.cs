using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Security.SyncService
{
    /// <summary>
    /// Starts a program in the desktop of a user's session from the service (the session's user token,
    /// CreateProcessAsUser); the identity handle starts its authentication controller this way.
    /// </summary>
    internal class SessionProcessLauncher
    {
        private const uint MAXIMUM_ALLOWED = 0x02000000;
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        private const uint NORMAL_PRIORITY_CLASS = 0x00000020;
        private const int SecurityIdentification = 2;
        private const int TokenPrimary = 1;

        private static int _lastError;
        private readonly ILog _log;

        public SessionProcessLauncher(ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary> The Win32 error of the last launch that failed. </summary>
        public static int GetLastError()
        {
            return _lastError;
        }

        public Process LaunchProcessForSession(string path, int sessionId)
        {
            IntPtr userToken = IntPtr.Zero, primaryToken = IntPtr.Zero, environment = IntPtr.Zero;
            var processInfo = new PROCESS_INFORMATION();
            try
            {
                if (!WTSQueryUserToken((uint)sessionId, out userToken)
                    || !DuplicateTokenEx(userToken, MAXIMUM_ALLOWED, IntPtr.Zero, SecurityIdentification, TokenPrimary, out primaryToken)
                    || !CreateEnvironmentBlock(out environment, primaryToken, false))
                {
                    _lastError = Marshal.GetLastWin32Error();
                    return null;
                }

                var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)), lpDesktop = @"winsta0\default" };
                if (!CreateProcessAsUser(primaryToken, path, "\"" + path + "\"", IntPtr.Zero, IntPtr.Zero, false,
                        NORMAL_PRIORITY_CLASS | CREATE_UNICODE_ENVIRONMENT, environment, Path.GetDirectoryName(path),
                        ref startupInfo, out processInfo))
                {
                    _lastError = Marshal.GetLastWin32Error();
                    return null;
                }

                _log.Debug($"Process {processInfo.dwProcessId} started in session {sessionId}.");
                return Process.GetProcessById(processInfo.dwProcessId);
            }
            finally
            {
                if (processInfo.hThread != IntPtr.Zero) CloseHandle(processInfo.hThread);
                if (processInfo.hProcess != IntPtr.Zero) CloseHandle(processInfo.hProcess);
                if (environment != IntPtr.Zero) DestroyEnvironmentBlock(environment);
                if (primaryToken != IntPtr.Zero) CloseHandle(primaryToken);
                if (userToken != IntPtr.Zero) CloseHandle(userToken);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes,
            int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine,
            IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment,
            string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
