using System.Diagnostics;
using System.Threading;

namespace NormeRex.Common
{
    public static class WindowSingleInstanceEngine
    {
        /// <summary>
        /// http://en.wikibooks.org/wiki/C_Sharp_Programming/Common_Tasks
        /// The call to Process.GetProcessesByName does not return any processes from other users' sessions,
        /// there for the duplicate check will only work if the same user logs in twice.
        /// </summary>
        public static bool ValidateSingleInstance(out Mutex mainMutex)
        {
            Process currentProcess = Process.GetCurrentProcess();
            string uid = "A603E267-A1B4-405A-89D3-CBEF404AA817";

            // The mutex name joins the fixed id with the process name, so differently named
            // executables do not block each other.
            mainMutex = new Mutex(false, "{" + uid + currentProcess.ProcessName + "}");

            Logger.Write.Debug($"Validating single {currentProcess.ProcessName} instance. Current process: {currentProcess.Id}");

            // Waits up to one second so an instance that is just exiting can release the mutex
            // before this one gives up.
            bool acquired;
            try
            {
                acquired = mainMutex.WaitOne(1000);
            }
            catch (AbandonedMutexException)
            {
                // The previous owner exited without releasing; this thread now owns the mutex.
                acquired = true;
            }

            if (acquired == false)
            {
                Logger.Write.Debug($"Other {currentProcess.ProcessName} owns mutex");

                // another instance is already running.
                Process[] otherProcesses = Process.GetProcessesByName(currentProcess.ProcessName);
                for (int i = 0; i < otherProcesses.Length; i++)
                {
                    Process process = otherProcesses[i];

                    if (process.Id == currentProcess.Id)
                        continue;

                    // Only windows in the caller's own session are restored, since another
                    // session's window cannot be brought forward here.
                    if (process.SessionId != currentProcess.SessionId)
                        continue;

                    // A minimized window is restored first; bringing it to the foreground alone
                    // would leave it minimized.
                    if (NativeMethods.IsIconic(process.MainWindowHandle) != 0)
                        NativeMethods.ShowWindow(process.MainWindowHandle, NativeMethods.ShowWindowOption.Restore);

                    NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                    Logger.Write.Debug($"Other {currentProcess.ProcessName} running instance was found: {process.Id}");
                }

                // The caller receives no mutex when another instance owns it, so there is nothing
                // for it to release.
                mainMutex = null;
                return false;
            }

            return true;
        }
    }
}
