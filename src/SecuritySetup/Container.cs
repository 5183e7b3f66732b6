/*
 * Registers the setup wizard's services in a desktop container, and reads the user name and domain
 * for the Terminal Services session this process runs in. SetupContainer first calls
 * RegisterSecurityTypes, then adds an application configuration, the window factory, the wizard
 * under its own type and as IMainWindow, and one shared SecurityConfigurationState.
 * CurrentUserProvider builds a new WtsSessionQuery for each lookup. It reads the string only when
 * the query reported data, then disposes the query so the native buffer can be released. A failed
 * lookup comes back as an empty string, not as an exception.
 */
using System;
using System.Runtime.InteropServices;

using NormeRex.Common;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Security.SetupWizard;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Security;

//// ReSharper disable once CheckNamespace
namespace SecuritySetup
{
    internal class SetupContainer : NormeRexDesktopContainer
    {
        public SetupContainer()
        {
            var container = this.RegisterSecurityTypes();

            this.RegisterInstance(new ApplicationConfiguration("Enhanced Security Setup Wizard", false));
            this.RegisterSingleton<SetupWindowFactory>();

            this.RegisterSingleton<SecuritySetupWizard>();
            this.RegisterSingleton<IMainWindow, SecuritySetupWizard>();
            // A singleton, so every resolution returns the same instance and changes made through
            // it are seen by everything that resolves it.
            this.RegisterSingleton<SecurityConfigurationState>();
        }
    }

    internal class CurrentUserProvider
    {
        public string GetUserName()
        {
            Logger.Trace($"CurrentUserProvider.GetUserName()");
            var u = GetInfo(WtsInfoClass.UserName);
            Logger.Trace($"CurrentUserProvider.GetUserName returned {u}");

            return u;
        }

        public string GetDomainName()
        {
            Logger.Trace($"CurrentUserProvider.GetDomainName()");
            var d = GetInfo(WtsInfoClass.DomainName);
            Logger.Trace($"CurrentUserProvider.GetDomainName returned {d}");
            return d;
        }

        /// <summary>
        /// Returns an empty string, never null, when the query fails or returns too little data, so
        /// callers need no null check.
        /// </summary>
        private string GetInfo(WtsInfoClass wtsInfoClass)
        {
            using var query = new WtsSessionQuery(wtsInfoClass);
            var r = query.IsValid ? query.GetQueryResult() : "";
            Logger.Trace($"{nameof(CurrentUserProvider)}.{nameof(this.GetInfo)}({wtsInfoClass})=>{r}");
            return r;
        }

        private class WtsSessionQuery : IDisposable
        {
            private bool disposed;
            private readonly bool queryResults;
            private readonly nint ptr;

            [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation")]
            private static extern bool WtsQuerySessionInformation(nint server, int sessionId, WtsInfoClass wtsInfoClass, out nint buffer, out int bytesReturned);

            [DllImport("Wtsapi32.dll", EntryPoint = "WTSFreeMemory")]
            private static extern void WtsFreeMemory(nint memory);

            [DllImport("Kernel32.dll", EntryPoint = "WTSGetActiveConsoleSessionId")]
            private static extern int WtsGetActiveConsoleSessionId();

            public WtsSessionQuery(WtsInfoClass wtsInfoClass)
            {
                // The id of the current process's session decides whose information is read.
                // Passing IntPtr.Zero as the server addresses the local machine.
                var sessionId = System.Diagnostics.Process.GetCurrentProcess().SessionId;
                Logger.Trace($"WtsQuery({nameof(sessionId)}: {sessionId})");

                // The query counts as valid only when the call succeeds and more than one byte
                // comes back. For example, bytesReturned of 1 leaves IsValid false even though the
                // call succeeded.
                this.queryResults = WtsQuerySessionInformation(IntPtr.Zero, sessionId, wtsInfoClass, out this.ptr, out var valueLength) && valueLength > 1;
                Logger.Trace($"WtsQuery. {nameof(IsValid)}: {this.IsValid}; LastError: {Marshal.GetLastWin32Error()}");
            }

            public bool IsValid => this.queryResults;

            /// <summary>
            /// Throws when IsValid is false. GetInfo checks IsValid before calling this, so it
            /// never reaches the throw.
            /// </summary>
            public string GetQueryResult()
            {
                if (!this.IsValid)
                {
                    throw new InvalidOperationException("The query returned no results.");
                }

                return Marshal.PtrToStringAnsi(this.ptr);
            }

            ~WtsSessionQuery()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The disposed flag turns repeated Dispose calls, and the later finalizer, into
            /// no-ops. WtsFreeMemory is called only when the query was valid.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (this.disposed)
                {
                    return;
                }

                this.disposed = true;

                if (!this.IsValid)
                {
                    return;
                }

                WtsFreeMemory(this.ptr);
            }
        }

        /// <summary>
        /// Only UserName and DomainName are used. The numeric values go unchanged to
        /// WTSQuerySessionInformation, so they must not be renumbered.
        /// </summary>
        private enum WtsInfoClass
        {
            Value0 = 0,
            Value1 = 1,
            Value2 = 2,
            Value3 = 3,
            Value4 = 4,
            UserName = 5,
            Value6 = 6,
            DomainName = 7,
            Value8 = 8,
            Value9 = 9,
            Value10 = 10,
            Value11 = 11,
            Value12 = 12,
            Value13 = 13,
            Value14 = 14,
            Value15 = 15,
            Value16 = 16,
            Value17 = 17,
            Value18 = 18,
            Value19 = 19,
            Value20 = 20,
            Value21 = 21,
            Value22 = 22,
            Value23 = 23,
            Value24 = 24,
        }
    }
}
