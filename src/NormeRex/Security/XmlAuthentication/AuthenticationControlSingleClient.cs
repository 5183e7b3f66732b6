/*
 * Tracks one logged-in user name and an inactivity timer for a single client. When the timer fires
 * while the session is active, it marks the user as logged off by time-out and calls LogIn(false,
 * false) on the IAuthentication on the dispatcher thread that created the object. SetLoggedInUser
 * clears that mark and resets the timer. After a time-out, SetLoggedInUser keeps the name only for
 * the same user. Dispose unsubscribes from the timer and disposes it.
 */
using System;
using System.Diagnostics;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Interfaces;
using System.Windows.Threading;

namespace NormeRex.Security.XmlAuthentication
{
    /// <summary>
    /// Control implementation for a single client program.
    /// </summary>
    [Obsolete("This implementation is incomplete.")]
    public class AuthenticationControlSingleClient : IAuthenticationControl, IDisposable
    {
        private readonly AuthenticationTimeOutTimer _timer;
        private readonly IAuthentication _authentication;
        /// <summary>
        /// Dispatcher.CurrentDispatcher belongs to the constructing thread, so the object must be
        /// created on the thread that is to make the time-out LogIn call.
        /// </summary>
        private readonly Dispatcher _control;

        private string _name;
        private bool _loggedOffByTimeOut;
        private readonly ILog _log;

        /// <summary>
        /// Creates a new instance of the <see cref="AuthenticationControlSingleClient"/> class.
        /// </summary>
        /// <param name="authentication">The client to log off via <see cref="IAuthentication.LogIn(bool,bool)"/>.</param>
        /// <param name="log">Client timeout event loggger.</param>
        public AuthenticationControlSingleClient(IAuthentication authentication, ILog log)
        {
            _log = log;

            _authentication = authentication ?? throw new ArgumentNullException(nameof(authentication));

            _timer = new AuthenticationTimeOutTimer(log);

            _control = Dispatcher.CurrentDispatcher;

            _timer.TimeOut += Client_TimeOut;
        }

        private ILog Log => _log;

        /// <summary>
        /// All three conditions must hold, so once a time-out sets _loggedOffByTimeOut,
        /// ControlReset and Client_TimeOut do nothing until SetLoggedInUser clears it.
        /// </summary>
        internal bool IsSessionActive => !string.IsNullOrEmpty(_name) && !_loggedOffByTimeOut  && _timer.IsAllowed;

        #region IAuthenticationControl Members .................................................

        public void SetLoggedInUser(int sessionId, string userName)
        {
            Log.Debug($"SetLoggedInUser for single client. User: {userName}.");

            // After a time-out for "userA", the name "USERA" is kept but "userB" becomes empty. An
            // empty name leaves IsSessionActive false, so the timer is not reset.
            if (_loggedOffByTimeOut)
            {
                if (!string.Equals(_name, userName, StringComparison.OrdinalIgnoreCase))
                {
                    userName = string.Empty;
                }
            }
            
            _name = userName;
            _loggedOffByTimeOut = false;

            ControlReset(sessionId);
        }

        public void Ping()
        {
            Log.Debug("Ping for single client.");
        }

        public void ControlReset(int sessionId)
        {
            if (!IsSessionActive)
            {
                return;
            }

            Log.Debug("Reset for single client.");

            _timer.Reset();
        }

        public void HandleUserAuthenticated(int sessionId, bool success)
        {
        }

        public void Connect(int sessionId)
        {
        }

        public UserState RegisterController(int sessionId)
        {
            // Reports the current name and whether the last log-off came from the time-out; the
            // second value is always null here.
            return new UserState(_name, null, _loggedOffByTimeOut);
        }

        public void HandleSessionChangedState(int sessionId, string userIdentityName, string userId,
                                              SessionChangedState state)
        {
        }

        public void ControlPing(int sessionId, string thumbprint)
        {
            
        }

        public void UpdateInterval(int sessionId, int interval)
        {
            // Applies the new interval even while the session is inactive.
            _timer.UpdateInterval(interval);

            Log.Debug($"Session LogOut interval updated to {interval} for {_name}.");
        }
        #endregion

        private void Client_TimeOut(AuthenticationTimeOutTimer timer)
        {
            if (!IsSessionActive)
            {
                return;
            }
            
            Log.Debug($"TimeOut suspend of single client. {_name} to be logged out.");

            // Set before dispatching, so the log line below reports false and any further time-out
            // events return early. Invoke blocks until DispatchedTimeOut has run on the dispatcher
            // thread.
            _loggedOffByTimeOut = true;

            _control.Invoke(DispatchedTimeOut);

            Log.Debug($"Timeout completed. IsTimeOutEnabled: {IsSessionActive}");
        }

        private void DispatchedTimeOut()
        {
            // The value returned by LogIn is discarded and not awaited.
            var _ = _authentication.LogIn(false, false);
        }

        #region Disposable ......................................................................

        /// <summary>
        /// Releases all resources used by this <see cref="AuthenticationControlSingleClient"/> instance and deregisters all events.
        /// </summary>
        ~AuthenticationControlSingleClient()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases all resources used by this <see cref="AuthenticationControlSingleClient"/> instance and deregisters all events.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer and Dispose share this path, and the disposing flag is not used.
        /// </summary>
        private void Dispose(bool disposing)
        {
            _timer.TimeOut -= Client_TimeOut;
            _timer?.Dispose();
        }
        #endregion
    }
}
