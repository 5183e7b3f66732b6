/*
 * Shows one log-in window at a time and reports how it ended through AuthenticationCompleted.
 * DisplayAuthenticationDialog queues DisplayLogInDialog on the dispatcher at background priority.
 * That method builds an AuthenticationContext from the validator and config, opens a LoginWindow
 * on it and forces the window to the foreground. While a window is open, later display requests
 * only bring it forward. Closing the window clears the stored reference and raises the event with
 * the context's result, which can be null.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.Desktop.Native;
using Security.Common.Support;

namespace NormeRex.Security.Common.UI.Helpers
{
    public class AuthenticationDialog : IAuthenticationDialog
    {
        public const string LoginTitle = "Log In";
        public const string SessionSuspendedLoginTitle = "Resume";
        
        /// <summary>
        /// Set when a window is created and cleared in OnDialogClosed; while it is non-null, new
        /// display requests reuse this window.
        /// </summary>
        private LoginWindow _currentAuthenticationWindow;
        private readonly IDispatcher _dispatcher;
        private readonly IMessageBoxManager _messageBoxManager;
        private readonly ILog _log;
        /// <summary>
        /// Backing delegate for the event's explicit add and remove accessors.
        /// </summary>
        private EventHandler<AuthenticationResult> authenticationCompleted;

        public AuthenticationDialog(IDispatcher dispatcher, IMessageBoxManager messageBoxManager, ILog log)
        {
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            _messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IDispatcher Dispatcher
        {
            get { return _dispatcher; }
        }

        private IMessageBoxManager MessageBoxManager
        {
            get { return _messageBoxManager; }
        }

        private ILog Log
        {
            get { return _log; }
        }

        public event EventHandler<AuthenticationResult> AuthenticationCompleted
        {
            add { authenticationCompleted += value; }
            remove { authenticationCompleted -= value; }
        }

        private void OnAuthenticationCompleted(AuthenticationResult authenticationResult)
        {
            // Copying to a local means a handler removed between the check and the call cannot
            // cause a null invocation.
            var handler = authenticationCompleted;
            if (handler != null)
            {
                handler(this, authenticationResult);
            }
        }

        public void DisplayAuthenticationDialog(AuthenticationValidator validator, AuthenticationDialogConfig config)
        {
            Log.Debug(string.Format("{0}(config: {1})", nameof(DisplayAuthenticationDialog), config));

            // Returns at once, because the window is created later on the dispatcher; callers
            // learn the outcome only through AuthenticationCompleted.
            Dispatcher.BeginInvoke(Priority.Background, new DisplayDialogHandler(DisplayLogInDialog), validator, config);
        }

        private void DisplayLogInDialog(AuthenticationValidator validator, AuthenticationDialogConfig config)
        {
            Log.Debug($"{nameof(DisplayLogInDialog)} started.");

            // A second request while a window is open ignores its own validator and config and
            // just brings the existing window forward.
            if (_currentAuthenticationWindow != null)
            {
                ShowCurrentAuthenticationDialog();
                Log.Debug($"Return from {nameof(DisplayLogInDialog)}");
                return;
            }

            var authenticationContext = new AuthenticationContext(Log, validator);

            // The config is applied before the window is built on this context.
            authenticationContext.ApplyConfig(config);

            // Create the conventional authentication window that uses the context.
            _currentAuthenticationWindow = new LoginWindow(authenticationContext); 

            // Declare OnDialogClosed() will handle being closed.
            _currentAuthenticationWindow.Closed += OnDialogClosed;

            // Show the authentication dialog.
            _currentAuthenticationWindow.Show();

            // Bring it to front so the dialog is visible
            BringDialogToFront(_currentAuthenticationWindow);
        }

        /// <summary>
        /// Briefly makes the window topmost, restores it if minimized, gives it the foreground,
        /// then drops topmost again so it does not stay above other applications.
        /// </summary>
        private void BringDialogToFront(LoginWindow authWindow)
        {
            Log.Debug($"{nameof(BringDialogToFront)} started.");
            // EnsureHandle creates the native window handle if none exists yet, so the Win32 calls
            // below have a handle to act on.
            IntPtr dialogWindowHandle = new WindowInteropHelper(authWindow).EnsureHandle();
            // 1. Set the window Z-order to top-most
            bool isTopMost = Windows.SetWindowZOrder(dialogWindowHandle, SetWindowPosZOrderOptions.Topmost);

            // 2. Show the window (it may be Iconic)
            if (Windows.IsIconic(dialogWindowHandle) != 0)
            {
                bool isShown = Windows.ShowWindow(dialogWindowHandle, ShowWindowOption.Restore);
            }

            // 3. Move it to the foreground.
            bool isForeground = Windows.SetForegroundWindow(dialogWindowHandle);

            // 4. Restore the Z-order to non-top-most
            bool isNonTopMost = Windows.SetWindowZOrder(dialogWindowHandle, SetWindowPosZOrderOptions.NoTopmost);
        }

        public void ShowCurrentAuthenticationDialog()
        {
            Log.Debug($"{nameof(ShowCurrentAuthenticationDialog)} started.");
            // Posted to the dispatcher so it can be called from any thread; the null check happens
            // inside because the window may close before the callback runs.
            Dispatcher.BeginInvoke(() =>
                {
                    if (_currentAuthenticationWindow == null)
                    {
                        return;
                    }

                    BringDialogToFront(_currentAuthenticationWindow);

                });

        }

        public void DisplayError(string errorMessage, string title)
        {
            // A null title becomes empty, and the message box has no owner window.
            MessageBoxResult result = MessageBoxManager.Show(errorMessage, title ?? "", MessageBoxButton.OK, MessageBoxImage.Error, owner: null);
        }

        public void DisplayError(string errorMessage)
        {
            DisplayError(errorMessage, LoginTitle);
        }

        private void OnDialogClosed(object sender, EventArgs e)
        {
            // The sender is a LoginWindow, since this handler is attached only to windows created
            // in DisplayLogInDialog.
            var window = (LoginWindow) sender;
            var authenticationContext = window.Context;

            // If the context or its result is missing, the event is raised with null and the log
            // shows an empty IsSuccess.
            var authenticationResult = authenticationContext == null ? null : authenticationContext.AuthenticationResult;
            Log.Debug(string.Format("Current authentication window was closed (title: {0}), IsSuccess: {1}.", window.Title, authenticationResult == null ? new bool?() : authenticationResult.IsSuccess));
            // Cleared before the event is raised, so handlers see IsDialogDisplayed as false and a
            // new display request opens a fresh window.
            _currentAuthenticationWindow = null;

            OnAuthenticationCompleted(authenticationResult);
        }

        /// <summary>
        /// Gives Dispatcher.BeginInvoke a typed target taking the validator and config arguments.
        /// </summary>
        private delegate void DisplayDialogHandler(AuthenticationValidator validator, AuthenticationDialogConfig config);

        /// <summary>
        /// Whether a log-in window is open: from its display until it is closed.
        /// </summary>
        public bool IsDialogDisplayed => _currentAuthenticationWindow != null;
    }
}
