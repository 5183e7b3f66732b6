/*
 * Watches WPF input and user-session changes to keep an authentication client's logout timeout
 * alive, and to end the process when the user is logged out. Keyboard input, and mouse input while
 * any button is down, is received through InputManager's PreProcessInput and calls Resync on an
 * IdleTimer. The timer's Action then resets the client's timeout. Windows registered through
 * MonitorWindow are kept on a stack and removed when they close. A session lock sets a suspended
 * flag that stops both input handling and resets, unlock clears it and refocuses the newest
 * window, and a logout state shuts the application down and kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Auditing;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.SecurityManagement.ActivityMonitoring
{
    /// <summary>
    /// Monitors user input activity via mouse or keyboard input to windows,
    /// and resets the logout timeout timer in the supplied Client instance.
    /// Handler of user activity via mouse or keyboard etc. resets the Timer.
    /// When Client notifies that application is logged out, this class stops processing. 
    /// </summary>
    public class AutoLogOutMonitoring : ILogOutMonitoring, IDisposable
    {
        private readonly IAuthentication _client;
        private readonly ILog _log;
        private bool _isLoggedOut;
        private bool _isSuspended;
        private readonly ProcessWindowRaiser _processWindowRaiser = new ProcessWindowRaiser();
        /// <summary>
        /// Most recently added window is on top, so Peek returns it and ToArray lists windows
        /// newest first; removal in OnMonitoredWindowClosed preserves this order.
        /// </summary>
        private readonly Stack<WindowMonitor> _monitoredWindowsStack = new Stack<WindowMonitor>();
        /// <summary>
        /// Input never resets the client directly: qualifying events only call Resync here, and the
        /// reset happens in OnResetLogOutTimer when this timer raises Action.
        /// </summary>
        private readonly IdleTimer _resetLogOutTimeoutTimerActionDelay = new IdleTimer(200d);

        public AutoLogOutMonitoring(IAuthentication client, ILog log)
        {

            _client = client ?? throw new ArgumentNullException(nameof(client));
            _log    = log    ?? throw new ArgumentNullException(nameof(log));
            // All three subscriptions are made here, so the monitor reacts to input and session
            // changes from construction on, even before any window is registered.
            _client.UserStateChanged += ClientOnUserStateChanged;
            _resetLogOutTimeoutTimerActionDelay.Action += OnResetLogOutTimer;
            InputManager.Current.PreProcessInput += OnUserActivity;
        }

        private IAuthentication Client => _client;
        
        private ILog Log => _log;
        
        private bool IsLoggedOut
        {
            get => _isLoggedOut;
            set => _isLoggedOut = value;
        }

        private bool IsSuspended
        {
            get => _isSuspended;
            set => _isSuspended = value;
        }

        /// <summary>
        /// Does nothing while the session is locked. When logged out with no monitored windows
        /// left, the process is exited; otherwise the client's logout timeout is reset.
        /// </summary>
        private void OnResetLogOutTimer(object sender, EventArgs e)
        {
            Log.Trace($"{GetType()}.{nameof(OnResetLogOutTimer)}", LogSource.Version);
            if (IsSuspended)
            {
                return;
            }

            if (IsLoggedOut)
            {
                if (!_monitoredWindowsStack.Any())
                {
                    SafeExitApplication();
                }
            }

            try
            {
                Log.Trace($"{GetType()} - ResetLogOutTimeOutTimer", LogSource.Version);
                Client.ResetLogOutTimeOutTimer();
            }
            catch (Exception exception)
            {
                // Any failure to reset is treated as a logout, so the application is shut down
                // rather than left running with a stale timeout.
                Log.Error("Exception in OnResetLogOutTimer. Logging out and exit.", exception);
                IsLoggedOut = true;
                SafeExitApplication();
            }
        }

        public void MonitorWindow(object windowObject)
        {
            Log.Debug($"{GetType()}.{nameof(MonitorWindow)}", LogSource.Version);
            // A null argument or a non-Window object both end in ArgumentException, because the as
            // cast yields null for either.
            var                                                     window = windowObject as Window ?? throw new ArgumentException(nameof(windowObject));

            var windowTitle = window.Title;
            // The first window starts monitoring. A window already on the stack (by Equals) is
            // skipped, so each window is pushed once and its Closed handler is attached only once.
            if (!_monitoredWindowsStack.Any())
            {
                Log.Debug($"Auto logout monitoring started for application with window \"{windowTitle}\"", LogSource.Version);

            }
            else if (_monitoredWindowsStack.Any(w => w.Instance.Equals(window)))
            {
                Log.Debug($"Operation is skipped. Window \"{windowTitle}\" was already added to auto logout monitoring", LogSource.Version);
                return;
            }
            else
            {
                Log.Debug($"Window: \"{windowTitle}\", added to auto logout monitoring.", LogSource.Version);
            }

            _monitoredWindowsStack.Push(new WindowMonitor(window, windowTitle));
            window.Closed += OnMonitoredWindowClosed;
        }

        /// <summary>
        /// Ignored until at least one window is monitored. Repeated Locked or logout notifications
        /// are no-ops thanks to the flag checks, so windows are raised once per lock and exit
        /// starts once.
        /// </summary>
        private async void ClientOnUserStateChanged(object sender, UserStateChangedEventArgs eventArgs)
        {
            if (!_monitoredWindowsStack.Any())
            {
                return;
            }
            // Logged before the switch so the message shows the flags as they were before this
            // state change.
            LogState(eventArgs);

            switch (eventArgs.State)
            {
                case SessionChangedState.Locked:
                    if (IsSuspended)
                    {
                        break;
                    }

                    IsSuspended = true;
                    await _processWindowRaiser.RaiseWindowsAsync(_monitoredWindowsStack.ToArray());
                    break;
                case SessionChangedState.Unlocked:
                    IsSuspended = false;
                    _processWindowRaiser.BringWindowsToFront();
                    // Focuses the newest window; the stack was checked as non-empty at the top of
                    // this handler.
                    await _monitoredWindowsStack.Peek().FocusAsync();
                    break;
                case SessionChangedState.RemoteLogout:
                case SessionChangedState.LoggedOff:
                case SessionChangedState.None:
                    if (IsLoggedOut)
                    {
                        break;
                    }

                    IsLoggedOut = true;
                    SafeExitApplication();
                    break;
            }
        }

        private void LogState(UserStateChangedEventArgs eventArgs)
        {
            var message = $"{nameof(AutoLogOutMonitoring)}.{nameof(ClientOnUserStateChanged)}({eventArgs.State}); ";
            var details = $"previous state: {nameof(IsSuspended)}: {IsSuspended}; {nameof(IsLoggedOut)}: {IsLoggedOut}";
            Log.Debug($"{message}{details}", LogSource.Version);
        }

        private void SafeExitApplication()
        {
            Log.Debug($"{GetType()}.{nameof(SafeExitApplication)}(Windows: {_monitoredWindowsStack.Count})", LogSource.Version);
            ShutdownOrKill();
        }

        /// <summary>
        /// Asks the WPF application to shut down, then closes the main window and kills the
        /// process. If any step throws, the catch still attempts Kill.
        /// </summary>
        private void ShutdownOrKill()
        {
            Log.Debug($"{GetType()}.{nameof(ShutdownOrKill)}", LogSource.Version);
            try
            {
                var isShutDown = ShutdownApplication();
                Process process = Process.GetCurrentProcess();
                Log.Debug($"{GetType()}.{nameof(ShutdownOrKill)} - Kill", LogSource.Version);
                Log.Debug($"Process: {process.ProcessName}", LogSource.Version);
                var result = process.CloseMainWindow();
                process.Kill();
                Log.Debug($"{GetType()}.{nameof(ShutdownOrKill)} - Killed", LogSource.Version);
            }
            catch(Exception exception)
            {
                Log.Error("Failed to kill the application. Kill or crash initiated.", exception);
                Process.GetCurrentProcess().Kill();
            }
        }

        private bool ShutdownApplication()
        {
            Log.Debug($"{GetType()}.{nameof(ShutdownApplication)}", LogSource.Version);
            var application = Application.Current;
            if (application == null)
            {
                return false;
            }

            // Invoke runs Shutdown synchronously on the application's dispatcher thread, so this
            // also works when called from another thread; with no current Application it returns
            // false and skips this.
            application.Dispatcher.Invoke(application.Shutdown);
            Log.Debug($"{GetType()}.{nameof(ShutdownApplication)} - complete", LogSource.Version);
            return true;
        }


        /// <summary>
        /// Once logged out, closing windows no longer matters. Otherwise the closed window is
        /// filtered out and the stack is rebuilt; the loop body returns on its first pass.
        /// </summary>
        private void OnMonitoredWindowClosed(object sender, EventArgs e)
        {
            if (IsLoggedOut)
            {
                // no more need
                return;
            }

            var window = sender as Window;
            while (_monitoredWindowsStack.Count > 0)
            {
                // Detaches the handler so the closed window is not referenced through this event
                // any longer.
                window.Closed -= OnMonitoredWindowClosed;
                // Enumerating a stack yields top to bottom, so Reverse puts the bottom first; for
                // stack C,B,A with B closed, Where gives C,A, Reverse gives A,C, and pushing them
                // restores C on top of A.
                var remaining = _monitoredWindowsStack.Where(w => !w.Instance.Equals(window)).Reverse().ToList();
                _monitoredWindowsStack.Clear();
                remaining.ForEach(_monitoredWindowsStack.Push);
                Log.Debug($"Window \"{window.Title}\" is closed and removed from monitoring.", LogSource.Version);
                return;
            }
        }

        /// <summary>
        /// Input counts only while unlocked and logged in.
        /// </summary>
        private void OnUserActivity(object sender, PreProcessInputEventArgs e)
        {
            if (IsSuspended)
            {
                return;
            }

            if (IsLoggedOut)
            {
                return;
            }

            var input = e.StagingItem.Input;
            if (input is KeyboardEventArgs == false && input is MouseEventArgs == false)
            {
                return;
            }

            var mouseEventArgs = input as MouseEventArgs;
            
            // Mouse events with all five buttons released, such as plain moves, do not count as
            // activity; any keyboard event does.
            if (mouseEventArgs != null &&
                mouseEventArgs.LeftButton   == MouseButtonState.Released &&
                mouseEventArgs.RightButton  == MouseButtonState.Released &&
                mouseEventArgs.MiddleButton == MouseButtonState.Released &&
                mouseEventArgs.XButton1     == MouseButtonState.Released &&
                mouseEventArgs.XButton2     == MouseButtonState.Released)
            {
                return;
            }

            // always the throttling mechanics. 
            _resetLogOutTimeoutTimerActionDelay.Resync();
        }
        
        /// <summary>
        /// Detaches and disposes the timer; reached from Dispose, or from the finalizer if Dispose
        /// was never called.
        /// </summary>
        private void Cleanup()
        {
            _resetLogOutTimeoutTimerActionDelay.Action -= OnResetLogOutTimer;
            _resetLogOutTimeoutTimerActionDelay.Dispose();
        }

        #region IDisposible implementation

        public void Dispose()
        {
            Cleanup();
            // Prevents the finalizer from running Cleanup a second time after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        ~AutoLogOutMonitoring()
        {
            Cleanup();
        }

        #endregion
    }
}
