/*
 * Checks whether this process is the only instance with its process name. It builds a named system
 * mutex from a fixed string plus the process name and waits up to one second for it. If the wait
 * fails, it brings any other instance in the same session to the front and returns false.
 */
using NormeRex.Desktop.Native;
using System.Diagnostics;
using System.Threading;
using static NormeRex.Desktop.Logging.Logger;

namespace NormeRex.Common
{
    public static class SingleProcessInstance
    {
        public static bool Validate(ref Mutex mainMutex)
        {
            Process currentProcess = Process.GetCurrentProcess();
            string currentGuid = "A603E267-A1B4-405A-89D3-CBEF404AA817";

            // The mutex is created without initial ownership. Because the name includes the
            // process name, executables with different names get separate mutexes.
            mainMutex = new Mutex(false, "{" + currentGuid + currentProcess.ProcessName + "}");

            Debug($"Validating single {currentProcess.ProcessName} instance. Current process: {currentProcess.Id}", currentProcess.Id);

            bool acquired;
            try
            {
                // Waits at most 1000 ms. True means this thread now owns the mutex, which the
                // caller keeps through the ref argument.
                acquired = mainMutex.WaitOne(1000);
            }
            catch (AbandonedMutexException)
            {
                // The previous owner exited without releasing it; ownership now belongs to this thread.
                acquired = true;
            }

            if (!acquired)
            {
                Debug($"Other {currentProcess.ProcessName} owns mutex", currentProcess.Id);

                var processes = Process.GetProcessesByName(currentProcess.ProcessName);
                for (int i = 0; i < processes.Length; i++)
                {
                    var process = processes[i];

                    // Skips this process itself and any instance in another user session, so only
                    // a same-session instance is brought forward.
                    if (process.Id != currentProcess.Id && process.SessionId == currentProcess.SessionId)
                    {
                        // A minimized window is restored first so that it becomes visible when it
                        // is set as the foreground window.
                        if (0 != Windows.IsIconic(process.MainWindowHandle))
                            Windows.ShowWindow(process.MainWindowHandle, ShowWindowOption.RESTORE);
                        Windows.SetForegroundWindow(process.MainWindowHandle);

                        Debug($"Other {currentProcess.ProcessName} running instance was found: {process.Id}", currentProcess.Id);
                    }
                }

                // Clearing the reference leaves the caller holding no mutex when this returns
                // false.
                mainMutex = null;

                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
