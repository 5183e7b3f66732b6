/*
 * Decides at startup whether this process is the first running instance of its executable name by
 * taking a named mutex built from a fixed string plus the process name. ValidateSingleInstance is
 * the entry point: it calls IsPrimaryInstance, which polls the mutex up to five times through
 * WaitMutex while an optional popup shows progress. When the mutex is taken, it is handed back to
 * the caller and true is returned. Otherwise SwitchInstanceToCurrent restores and foregrounds the
 * other instances' windows in the same session, and false is returned. Any exception is logged and
 * reported as false with a null mutex.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using NormeRex.Desktop.Logging;
using NormeRex.Desktop.Native;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Explorer.Launch
{
    public class WindowSingleInstanceEngine
    {
        /// <summary>
        /// Fixed part of the mutex name; IsPrimaryInstance wraps it with the process name in
        /// braces, so executables with different names use separate mutexes.
        /// </summary>
        private const string SingleExplorerInstanceMutexName = @"A603E267-A1B4-405A-89D3-CBEF404AA817";

        private readonly INotificationService m_NotificationService;
        private readonly IExplorerSettings m_Settings;
        private readonly ILog m_Log;
        /// <summary>
        /// Captured once at construction; its name, Id and SessionId are read by every later check.
        /// </summary>
        private readonly System.Diagnostics.Process m_CurrentProcess;

        public WindowSingleInstanceEngine(INotificationService notificationService, IExplorerSettings settings, ILog log)
        {
            m_NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            m_Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            m_Log = log ?? throw new ArgumentNullException(nameof(log));

            m_CurrentProcess = System.Diagnostics.Process.GetCurrentProcess();
        }

        private INotificationService NotificationService
        {
            get { return m_NotificationService; }
        }

        private IExplorerSettings Settings
        {
            get { return m_Settings; }
        }

        private ILog Log
        {
            get { return m_Log; }
        }

        private System.Diagnostics.Process CurrentProcess
        {
            get { return m_CurrentProcess; }
        }

        /// <summary>
        /// Inverts the setting; when this is false no notification controller is created, and every
        /// progress update is skipped through null-conditional calls.
        /// </summary>
        private bool ShowStartupPopupNotification
        {
            get
            {
                return !Settings.SuppressStartupPopupNotification;
            }
        }

        /// <summary>
        /// Returns true and the held mutex when this process is the first instance; on false the
        /// mutex is null.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Single instance mutex required for exclusive app execution.")]
        public bool ValidateSingleInstance(out Mutex mainMutex)
        {
            try
            {
                return InternalValidateSingleInstance(out mainMutex); ;
            }
            catch (Exception ex)
            {
                // Exceptions from the mutex, process or window calls all end here, so callers get
                // false with a null mutex rather than an exception.
                Log.Error("ValidateSingleInstance has failed.", ex);
                mainMutex = null;
                return false;
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Single instance mutex required for exclusive app execution.")]
        private bool InternalValidateSingleInstance(out Mutex mainMutex)
        {
            // If the mutex cannot be taken, the other instance is activated and false is returned;
            // this method does not end the current process.
            if (IsPrimaryInstance(out mainMutex))
            {
                return true;
            }

            Log.Debug("Other " + CurrentProcess.ProcessName + " owns mutex.", Logger.Categories.Application);

            SwitchInstanceToCurrent();
            return false;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Single instance mutex required for exclusive app execution.")]
        private void SwitchInstanceToCurrent()
        {
            // Matches by executable name only, and the loop does not stop at the first match, so
            // every other same-session instance is restored and foregrounded in turn.
            var processes = System.Diagnostics.Process.GetProcessesByName(CurrentProcess.ProcessName);
            for (var i = 0; i < processes.Length; i++)
            {
                var otherProcess = processes[i];
                if (otherProcess.Id == CurrentProcess.Id)
                    continue;

                // Instances running in other sessions are left untouched.
                if (otherProcess.SessionId != CurrentProcess.SessionId)
                    continue;

                // A minimized window is restored first so that it is visible when it is brought
                // forward.
                if (Windows.IsIconic(otherProcess.MainWindowHandle) != 0)
                    Windows.ShowWindow(otherProcess.MainWindowHandle, ShowWindowOption.RESTORE);

                Windows.SetForegroundWindow(otherProcess.MainWindowHandle);

                Log.Debug(string.Format("Other {0} running instance was found: {1}.",
                    CurrentProcess.ProcessName, otherProcess.Id), Logger.Categories.Application);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Single instance mutex required for exclusive app execution.")]
        private bool IsPrimaryInstance(out Mutex mainMutex)
        {
            // Example: for a process named "Explorer" this yields "{", then the constant, then
            // "Explorer}", with no separator between the constant and the name.
            var mutexName = @"{" + SingleExplorerInstanceMutexName + @"" + CurrentProcess.ProcessName + @"}";
            // Created with initiallyOwned false; ownership is taken only by the WaitOne calls in
            // WaitMutex.
            mainMutex = new Mutex(false, mutexName);

            Log.Debug(
                string.Format("Validating single {0} instance. Current process: {1}", CurrentProcess.ProcessName, CurrentProcess.Id),
                Logger.Categories.Application);

            // Copied to a local because an out parameter cannot be captured by the lambda below.
            var mutex = mainMutex;
            var controller = ShowStartupPopupNotification
                ? NotificationService.ShowPuppet("Launching Explorer...", "NormeRex Desktop", NotificationType.Information)
                : null;

            // Any stops at the first successful wait, so this makes at most five 800 ms attempts,
            // about four seconds in total; the index 1 to 5 is used only to label the popup
            // message.
            if (Enumerable.Range(1, 5).Any(i => WaitMutex(mutex, i, controller)))
            {
                controller?.Complete("Launching Explorer...");
                return true;
            }

            controller?.Complete("Switching to existing instance.");

            //Mutex might be in inconsistent state so we need to discard it.
            mainMutex = null;
            return false;
        }

        /// <summary>
        /// Waits 800 ms on every call; the timeout argument only appears in the popup text as the
        /// attempt number.
        /// </summary>
        private bool WaitMutex(WaitHandle mainMutex, int timeout, INotificationController controller)
        {
            var mutexLocked = false;

            try
            {
                mutexLocked = mainMutex.WaitOne(800);
            }
            catch (AbandonedMutexException)
            {
                mutexLocked = true;
            }

            if (!mutexLocked)
            {
                controller?.UpdateMessage($"Existing instance running ({timeout})...");
            }

            return mutexLocked;
        }
    }
}
