/*
 * Runs a one-shot session timeout that raises TimeOut once the configured number of seconds passes
 * without a Reset. UpdateInterval sets the period and IsAllowed. Reset restarts the countdown only
 * while the timeout is allowed, and Stop halts it. The wrapped System.Timers.Timer is owned here
 * and is released by Dispose or by the finalizer.
 */
using System;
using System.Timers;
using NormeRex.PlugIns.Logging;
using Timer = System.Timers.Timer;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// User session expires after the configured period. Once expired <see cref="TimeOut"/> event will be called.
    /// You should also check <see cref="IsAllowed"/> and not start the timer if its value is false.
    /// Call <see cref="UpdateInterval"/> to calculate this value.
    /// </summary>
    public class AuthenticationTimeOutTimer : IDisposable
    {
        private bool _disposed;
        private readonly ILog _log;

        #region Fields

        /// <summary>
        /// AutoReset false makes the timer fire a single time per start, so each timeout needs
        /// another Reset before it can fire again.
        /// </summary>
        private readonly Timer _authenticationTimer = new Timer { AutoReset = false };
        private bool _authenticationIsAllowed;

        #endregion

        #region Ctor - Dispose

        public AuthenticationTimeOutTimer(ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _authenticationTimer.Elapsed += AuthenticationTimerElapsedEvent;
        }

        #endregion Ctor

        #region Public Properties

        private ILog Log => _log;

        /// <summary>
        /// If the authentication timeout is disabled be the system, this value is false.
        /// </summary>
        public bool IsAllowed
        {
            get { return _authenticationIsAllowed; }
            private set { _authenticationIsAllowed = value; }
        }

        public bool IsRunning => _authenticationTimer.Enabled;

        /// <summary>
        /// Set the timer interval value.
        /// </summary>
        /// <param name="interval">New interval value in seconds. A negative value or zero value disables the timer.</param>
        public void UpdateInterval(int interval)
        {
            Log.Debug($"Authentication timer update interval to {interval}");
            // Records the running state before stopping, so a timer that was running resumes with
            // the new period while a stopped one stays stopped.
            var isEnabled = _authenticationTimer.Enabled;
            _authenticationTimer.Stop();
            // Zero or a negative value disables the timeout, and the timer then stays stopped even
            // if it was running.
            IsAllowed = interval > 0;
            if (IsAllowed)
            {
                // Converts seconds to the milliseconds the timer expects; 300 becomes 300000.
                _authenticationTimer.Interval = TimeSpan.FromSeconds(interval).TotalMilliseconds;

                if (isEnabled)
                    _authenticationTimer.Start();
            }
            Log.Debug($"Authentication timer is running: {_authenticationTimer.Enabled}");
        }

        private void AuthenticationTimerElapsedEvent(object sender, ElapsedEventArgs e)
        {
            Log.Debug("Authentication timer timeout event.");
            // The handler runs on the timer's callback thread, and nothing is raised if there are
            // no subscribers.
            TimeOut?.Invoke(this);
        }

        public void Reset()
        {
            Log.Debug("Authentication timer Reset.");
            try
            {
                _authenticationTimer.Stop();
                // When the timeout is not allowed, Reset only stops the timer and never starts it.
                if (!IsAllowed)
                    return;
                _authenticationTimer.Start();
            }
            catch (Exception ex)
            {
                // Errors from stopping or starting the timer are logged, not thrown.
                Log.Error("Authentication Timer error occurred.", ex);
            }
        }

        /// <summary>
        /// Occurs when user session is expired (Exceeded the <see cref="_authenticationTimer"/> interval span).
        /// </summary>
        public event Action<AuthenticationTimeOutTimer> TimeOut;

        #endregion

        #region Destructor - Dispose

        /// <summary>
        /// Disposes the object.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            Log.Debug("Authentication timer on ReleaseUnmanagedResources.");
            // The flag makes a repeated call a no-op after the debug line, so Dispose followed by
            // the finalizer, or a second Dispose, does not release the timer twice.
            if (_disposed) return;
            _authenticationTimer.Stop();
            _authenticationTimer.Dispose();
            _disposed = true;
        }

        /// <summary>
        /// Standard dispose for class
        /// </summary>
        public void Dispose()
        {
            ReleaseUnmanagedResources();
            // Once Dispose has released the timer, the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }

        ~AuthenticationTimeOutTimer()
        {
            ReleaseUnmanagedResources();
        }

        #endregion

        /// <summary>
        /// Stops the countdown without changing IsAllowed, so a later Reset can start it again.
        /// </summary>
        public void Stop()
        {
            Log.Debug("Authentication timer stop.");
            _authenticationTimer.Stop();
        }

    }
}
