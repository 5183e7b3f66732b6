/*
 * Receives duplex callbacks from the authentication service, passes each user-state change on to
 * an ISessionChangeListener and completes any task a caller is waiting on. A caller first calls
 * WaitForLoginState, WaitForLogoutState or WaitForAuthentication to get a fresh task, then
 * triggers the service operation. A later UserStateChanged or UserAuthenticated callback completes
 * that task. ReleaseWaiters completes login and logout waits without any callback.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;

namespace AppInfo
{
    /// <summary>
    /// UseSynchronizationContext = false stops WCF from posting callbacks to the synchronization
    /// context captured when the channel was created, so a callback can still complete a task while
    /// that context's thread is blocked waiting for it.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    class AuthenticationCallbackHandler : IAuthenticationServiceCallback
    {
        #region Constructors ....................................................................

        public AuthenticationCallbackHandler(ISessionChangeListener authentication, ILog log)
        {
            _authentication = authentication ?? throw new ArgumentNullException(nameof(authentication));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        #endregion

        #region Private Fields ..................................................................

        private readonly ISessionChangeListener _authentication;

        /// <summary>
        /// Each completion source stays null until its WaitFor method creates it, so a callback
        /// that arrives before any wait completes nothing; the null-conditional calls below rely on
        /// that.
        /// </summary>
        private TaskCompletionSource<string> _loginCompletion;
        private TaskCompletionSource<string> _logoutCompletion;
        private TaskCompletionSource<bool> _authenticationCompletion;

        private readonly ILog _log;

        #endregion

        #region Private Properties ..............................................................

        private ILog Log
        {
            get => _log;
        }

        #endregion

        #region IAuthenticationServiceCallback Members ..........................................

        /// <summary>
        /// Indicates that the User has successfully logged in or logged out.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userId"></param>
        /// <param name="state"></param>
        public void UserStateChanged(string userName, string userId, SessionChangedState state)
        {
            Log.Trace($"{nameof(UserStateChanged)}({userName}; {state})");

            lock (this)
            {
                try
                {
                    // LogInFailed still completes the login task with a plain result, not an
                    // exception, so a waiter cannot tell failure from success by the task and has
                    // to ask the listener. SessionAutoLogOutTimeOut only marks suspension and
                    // releases no waiter, and states not listed here reach only the finally block.
                    switch (state)
                    {
                        case SessionChangedState.LoggedInToSession:
                        case SessionChangedState.SessionResumed:
                            _authentication.NotifyUserLoggedIn(userName, userId);
                            _loginCompletion?.TrySetResult(null);
                            break;
                        case SessionChangedState.LogInFailed:
                            _authentication.NotifyLoggedOut();
                            _loginCompletion?.TrySetResult(null);
                            break;
                        case SessionChangedState.SessionUnauthenticated:
                        case SessionChangedState.ReAuthentication:
                            _authentication.NotifyLoggedOut();
                            _logoutCompletion?.TrySetResult(null);
                            break;
                        case SessionChangedState.SessionAutoLogOutTimeOut:
                            _authentication.NotifySuspensionChanged(true);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _loginCompletion?.TrySetException(e);
                    _logoutCompletion?.TrySetException(e);
                }
                finally
                {
                    // Runs for every state, including unlisted ones and after a listener failure,
                    // so NotifySessionChanged sees each callback exactly once.
                    SafeRaiseStateChanged(userName, userId, state);
                }
            }
        }

        /// <summary>
        /// Logs and swallows any listener exception so that it does not leave UserStateChanged from
        /// inside its finally block.
        /// </summary>
        private void SafeRaiseStateChanged(string userName, string userId, SessionChangedState state)
        {
            try
            {
                _authentication.NotifySessionChanged(userName, userId, state);
            }
            catch (Exception x)
            {
                Log.Error("SafeRaiseStateChanged failed.", x);
            }
        }
        
        /// <summary>
        /// Indicates that the service has called the <see cref="IAuthentication.SendUserIdentity"/> method
        /// and indicates if the User is authenticated for this instance.
        /// </summary>
        /// <param name="success"></param>
        public void UserAuthenticated(bool success)
        {
            lock (this)
            {
                try
                {
                    // TrySetResult returns false on an already completed source, so a second
                    // callback for the same wait is ignored.
                    _authenticationCompletion?.TrySetResult(success);

                }
                catch (Exception e)
                {
                    _authenticationCompletion?.TrySetException(e);
                }
            }
        }
        #endregion

        /// <summary>
        /// Must be called before the service calls back, otherwise the result arrives while the
        /// field still holds the old source. Each call replaces the field, so a task returned
        /// earlier is no longer completed by this class.
        /// </summary>
        public Task<bool> WaitForAuthentication()
        {
            _authenticationCompletion = new TaskCompletionSource<bool>();
            return _authenticationCompletion.Task;
        }

        public Task WaitForLoginState()
        {
            _loginCompletion = new TaskCompletionSource<string>();
            return _loginCompletion.Task;
        }

        public Task WaitForLogoutState()
        {
            _logoutCompletion = new TaskCompletionSource<string>();
            return _logoutCompletion.Task;
        }

        /// <summary>
        /// Completes the login and logout waits successfully without any state change and leaves
        /// the authentication wait pending.
        /// </summary>
        public void ReleaseWaiters()
        {
            _loginCompletion?.TrySetResult(null);
            _logoutCompletion?.TrySetResult(null);
        }
    }
}
