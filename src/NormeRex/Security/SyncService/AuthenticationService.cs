/*
 * Runs a WCF duplex service under Topshelf as a Windows service, keeping one IdentityHandle per
 * Windows session id and routing client calls, controller calls, session changes and power events
 * to that handle. Start opens a ServiceHost over this single instance, and Stop and Dispose close
 * it. Handles live in a concurrent dictionary, and the indexer creates them on demand, so most
 * entry points create a session's handle on first use. Several operations return at once and do
 * their work on a thread-pool task, reading the caller's callback channel first. Session logoff
 * and disposal dispose the handles and remove them from the map.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using NormeRex.Security.Data.Interfaces;
using NormeRex.PlugIns.Logging;
using Topshelf;
using Topshelf.Runtime;
using Topshelf.Runtime.Windows;

namespace NormeRex.Security.SyncService
{
    /// <summary>
    /// The known-type attributes let these types be serialized through the contracts. The behavior
    /// makes WCF use this one object for every call and dispatch one call at a time, with exception
    /// details returned in faults.
    /// </summary>
    [ServiceKnownType(typeof (SessionChangedState))]
    [ServiceKnownType(typeof (ControlHandle))]
    [ServiceKnownType(typeof (UserState))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]
    public class AuthenticationService : IAuthenticationService, IDisposable, IAuthenticationControl
    {
        #region Private Fields
        /// <summary>
        /// Set only at the end of Dispose. ReleaseClients checks it, so the finalizer does not
        /// release handles again after an explicit disposal.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Null while closed, and replaced by a new host on every Start.
        /// </summary>
        private ServiceHost _serviceHost;
        /// <summary>
        /// Keyed by session id. Each handle is built from its session id and the shared log.
        /// </summary>
        private readonly ConcurrentDictionary<int, IdentityHandle> _clients = new ConcurrentDictionary<int, IdentityHandle>();

        private readonly ILog _log;
        #endregion Private Fields

        public AuthenticationService(HostSettings settings, ILog log)
        {
            _log = log ?? throw new ArgumentNullException("log");
            
            // Only Windows host settings expose the power-event flag, so under any other host the
            // flag is left untouched.
            var windowsSetings = settings as WindowsHostSettings;
            if (null != windowsSetings)
            {
                windowsSetings.CanHandlePowerEvent = true;
            }
        }

        private ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Get-or-create: reading any session id adds a new handle if none exists, so the result is
        /// never null.
        /// </summary>
        private IdentityHandle this[int sessionId]
        {
            get { return _clients.GetOrAdd(sessionId, _ => new IdentityHandle(_, Log)); }
        }

        public bool Start()
        {
            Log.Debug(@"Starting the Windows Service...");
            try
            {
                // Closes any host left from an earlier Start, so a restart never leaves two hosts
                // open. Close errors are logged and swallowed inside CloseHost.
                CloseHost();

                // Passing this object makes it the singleton service instance, which the
                // InstanceContextMode.Single behavior above allows.
                _serviceHost = new ServiceHost(this);
                _serviceHost.Open();

                Log.Debug(@"The Windows service is started, connection host is open.");
            }
            catch (Exception ex)
            {
                Log.Error(@"Unable to start the service.", ex);
                // A false result tells Topshelf the start failed.
                return false;
            }
            return true;
        }

        public bool Stop()
        {
            Log.Debug(@"Stopping the service...");

            CloseHost();

            return true;
        }

        public void OnSessionChanged(SessionChangedArguments args)
        {
            try
            {
                Log.Debug(string.Format(@"Session changes ({0} for {1})", args.ReasonCode, args.SessionId));

                switch (args.ReasonCode)
                {
                    case SessionChangeReasonCode.SessionLogon:
                        // The log line is written only for a session not seen before. GetOrAdd
                        // still covers a concurrent add between the check and the insert.
                        if (!_clients.ContainsKey(args.SessionId))
                        {
                            var client = _clients.GetOrAdd(args.SessionId, _ => new IdentityHandle(_, Log));
                            Log.Debug(string.Format("Session:{0} is added to Authentication Sync Service.", args.SessionId));
                        }
                        break;

                    case SessionChangeReasonCode.SessionLogoff:
                        // The indexer creates a handle if none exists and then disposes it.
                        // Removal follows, so later calls for this session get a fresh handle.
                        this[args.SessionId]?.Dispose();
                        IdentityHandle h;
                        _clients.TryRemove(args.SessionId, out h);

                        Log.Debug(string.Format("Session:{0} is removed from Authentication Sync Service.", args.SessionId));
                        break;

                    case SessionChangeReasonCode.ConsoleDisconnect:
                    // Disconnect and lock notify the handle with true. Connect and unlock below
                    // notify it with false.
                    case SessionChangeReasonCode.SessionLock:
                        Log.Debug(string.Format("Session:{0} {1}.", args.SessionId, args.ReasonCode));
                        this[args.SessionId]?.OnSessionChanged(true);
                        break;

                    case SessionChangeReasonCode.ConsoleConnect:
                    case SessionChangeReasonCode.SessionUnlock:
                        Log.Debug(string.Format("Session:{0} {1}.", args.SessionId, args.ReasonCode));
                        // A session seen for the first time at connect or unlock gets a new handle
                        // and no notification.
                        if (_clients.ContainsKey(args.SessionId))
                        {
                            this[args.SessionId].OnSessionChanged(false);
                        }
                        else
                        {
                            var client = _clients.GetOrAdd(args.SessionId, _ => new IdentityHandle(_, Log));
                            Log.Debug(string.Format("Session:{0} is added to Authentication Sync Service.", args.SessionId));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with an empty message and swallowed, so a session event
                // never throws back into Topshelf.
                Log.Error("", ex);
            }
        }

        public bool PowerEvent(PowerEventArguments powerEventArgs)
        {
            HandlePowerEvent(powerEventArgs.EventCode);
            // Always returns true, so every power event is acknowledged.
            return true;
        }

        private void HandlePowerEvent(PowerEventCode eventCode)
        {
            Log.Debug(string.Format("On Power Mode Changed! {0}.", eventCode));
            switch (eventCode)
            {
                // The suspend query and the suspend itself both notify every handle; other codes
                // are only logged. Enumerating ConcurrentDictionary.Values works on a snapshot, so
                // adds during the loop are safe.
                case PowerEventCode.QuerySuspend:
                case PowerEventCode.Suspend:
                    foreach (var client in _clients.Values)
                    {
                        client.OnPowerSuspended();
                    }
                    break;
            }
        }

        #region IAuthenticationService implementation
        UserState IAuthenticationService.RegisterClient(int sessionId)
        {
            Log.Debug(string.Format("SyncService - On RegisterClient(sessionId: {0})", sessionId));
            // The callback channel comes from the current call's OperationContext, so it must be
            // read on the WCF call thread.
            var callback = OperationContext.Current.GetCallbackChannel<IAuthenticationServiceCallback>();
            var client = _clients.GetOrAdd(sessionId, _ => new IdentityHandle(_, Log));
            Log.Debug(string.Format("SyncService - IdentityHandle.RegisterClient(sessionId: {0})", sessionId));
            if (null == client)
            {
                return null;
            }

            // The handle's current user state goes back to the registering client.
            return client.Register(callback);
        }

        UserState IAuthenticationControl.RegisterController(int sessionId)
        {
            Log.Debug(string.Format("SyncService - On RegisterController(sessionId: {0})", sessionId));
            var callback = OperationContext.Current.GetCallbackChannel<IAuthenticationControlCallback>();
            var client = this[sessionId];
            if (null == client)
            {
                return null;
            }
            return client.Register(callback);
        }

        public void UnregisterClient(int sessionId)
        {
            Log.Debug(string.Format("SyncService - On UnregisterClient(sessionId: {0})", sessionId));
            var callback = OperationContext.Current.GetCallbackChannel<IAuthenticationServiceCallback>();
            // The task state is an anonymous object read back through dynamic. The callback is
            // captured before the task starts because it comes from the current call's context.
            Task.Factory.StartNew(_ =>
            {
                Log.Debug(string.Format("SyncService - On UnregisterClient(sessionId: {0}) - in pool", ((dynamic)_).sessionId));
                (this[(int)((dynamic)_).sessionId]).Unregister(((dynamic)_).client);

            }, new { sessionId, client = callback });
        }

        public void RequestLogIn(int sessionId, bool anonymous)
        {
            Log.Debug(string.Format("SyncService - On RequestLogIn(sessionId: {0}, anonymous: {1})", sessionId, anonymous));
            Task.Factory.StartNew(_ =>
            {
                Log.Debug(string.Format("SyncService - On RequestLogIn(sessionId: {0}, anonymous: {1}) - in pool", ((dynamic)_).sessionId, ((dynamic)_).anonymous));
                (this[(int)((dynamic)_).sessionId]).RequestLogIn(((dynamic)_).sessionId, ((dynamic)_).anonymous);
                // The lambda also captures sessionId directly. It holds the same value as the task
                // state.
                this[sessionId].UpdateSuspendTimer();
                Log.Debug("SyncService - On RequestLogIn - in pool call complete");

            }, new { sessionId, anonymous });

            // Logged once the task is queued, which is before the login runs.
            Log.Debug("SyncService - On RequestLogIn - call complete");
        }

        public void RequestAutoLogIn(int sessionId, string userName, string password)
        {
            Log.Debug(string.Format("SyncService - On RequestAutoLogIn(sessionId: {0}, userName: {1})", sessionId, userName));

            // Always requests an anonymous login. The given userName is only logged, and the
            // password is not passed on.
            this[sessionId]?.RequestLogIn(sessionId, true);

            this[sessionId].UpdateSuspendTimer();
        }

        public void LogOut(int sessionId)
        {
            Log.Debug(string.Format("SyncService - On LogOut(sessionId: {0})", sessionId));
            // Returns before the logout happens. Wait keeps the pool thread blocked until the
            // handle's LogOut task completes.
            Task.Factory.StartNew(_ =>
            {
                Log.Debug(string.Format("SyncService - On LogOut(sessionId: {0}) - in pool", _));
                this[sessionId].UpdateSuspendTimer();
                (this[(int)_]).LogOut().Wait();
            }, sessionId);
        }

        public void RequestAuthenticate(int sessionId, string userName, string password)
        {
            Log.Debug(string.Format("SyncService - On RequestAuthenticate(sessionId: {0})", sessionId));
            // The password is captured by the lambda and handed to Authenticate on the pool
            // thread.
            Task.Factory.StartNew(_ =>
            {
                Log.Debug(string.Format("SyncService - On RequestAuthenticate(sessionId: {0}) - in pool", _));
                this[sessionId].UpdateSuspendTimer();
                (this[(int)_]).Authenticate(userName, password).Wait();
            }, sessionId);
        }

        public void UpdateInterval(int sessionId, int interval)
        {
            Log.Debug(string.Format("SyncService - On UpdateInterval(sessionId: {0})", sessionId));
            // The interval is applied first, and the suspend timer is refreshed after it.
            Task.Factory.StartNew(_ =>
            {
                (this[(int)_]).UpdateInterval(interval);
                this[sessionId].UpdateSuspendTimer();
            }, sessionId);
        }

        public void ClientReset(int sessionId, string thumbprint)
        {
            Log.Trace(string.Format("SyncService - On Reset(sessionId: {0}, thumbprint: {1})", sessionId, thumbprint));
            // Runs synchronously, unlike the login calls, so it uses the callback from this call's
            // context directly.
            this[sessionId].UpdateSuspendTimer();
            var callback = OperationContext.Current.GetCallbackChannel<IAuthenticationServiceCallback>();
            this[sessionId].ResetClientTimeout(callback);
            Log.Trace("SyncService - On Reset - complete");
        }

        public void ClientPing(int sessionId, string thumbprint)
        {
            var callback = OperationContext.Current.GetCallbackChannel<IAuthenticationServiceCallback>();
            // The process-wide thread count is traced on every ping.
            Log.Trace($"SyncService - total threads: {Process.GetCurrentProcess().Threads.Count}");
            Log.Trace(string.Format("SyncService - On Ping(sessionId: {0}, thumbprint: {1})", sessionId, thumbprint));
            this[sessionId].ResetClientTimeout(callback);
            Log.Trace("SyncService - On Ping - call complete");
        }
        #endregion IAuthenticationService implementation

        #region IAuthenticationControl implementation
        public void HandleSessionChangedState(int sessionId, string userIdentityName, string userId, SessionChangedState state)
        {
            Log.Debug($"{GetType()}.{nameof(HandleSessionChangedState)}({sessionId}, {userIdentityName}, {userId}, {state})");
            // Controller notifications go straight to the session's handle and create the handle
            // if it is missing.
            this[sessionId].OnUserStateChanged(userIdentityName, userId, state);
        }

        public void HandleUserAuthenticated(int sessionId, bool success)
        {
            Log.Debug($"{GetType()}.{nameof(HandleUserAuthenticated)}({sessionId}, {success})");
            this[sessionId].HandleUserAuthenticated(success);
        }

        public void ControlReset(int sessionId)
        {
            Log.Trace($"{GetType()}.{nameof(ControlReset)}({sessionId})");
        }

        public void ControlPing(int sessionId, string thumbprint)
        {
            Log.Trace($"{GetType()}.{nameof(ControlPing)}({sessionId}, {thumbprint})");
            // A controller ping makes the handle check its registered clients.
            this[sessionId].ValidateActiveClients();
        }
        #endregion IAuthenticationControl implementation

        #region Helper methods
        /// <summary>
        /// Locks on this to serialize with CloseHost. It returns early once Dispose has completed,
        /// so the finalizer path releases nothing twice.
        /// </summary>
        private void ReleaseClients()
        {
            Log.Debug(@"SyncService - ReleaseClients");

            lock (this)
            {
                if (_disposed)
                {
                    return;
                }

                foreach (var idHandle in _clients)
                {
                    // Each handle is disposed before the map is cleared, and null values are
                    // skipped.
                    idHandle.Value?.Dispose();
                }

                _clients.Clear();
            }
        }

        private void CloseHost()
        {
            Log.Debug(@"SyncService - Closing the service host...");

            lock (this)
            {
                try
                {
                    // Close can throw if the host is faulted. The error is logged so Stop and
                    // Dispose still continue.
                    _serviceHost?.Close();
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to close the service host.", ex);
                }
                finally
                {
                    // Nulled even when Close fails, so the next Start always builds a new host.
                    _serviceHost = null;
                }
            }
        }
        #endregion Helper methods

        #region IDisposable impl
        public void Dispose()
        {
            Log.Debug(@"SyncService - Disposing of the service...");
            // The host is closed before the handles are released, so no new calls reach handles
            // that are being disposed.
            CloseHost();
            ReleaseClients();

            GC.SuppressFinalize(this);
            // Set after ReleaseClients, so the release inside this call still runs.
            _disposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~AuthenticationService()
        {
            CloseHost();
            ReleaseClients();
        }
        #endregion
    }
}
