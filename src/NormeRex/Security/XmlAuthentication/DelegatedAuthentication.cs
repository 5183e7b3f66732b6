/*
 * Delegates login, logout and authentication for the current OS session to a remote authentication
 * service over a duplex WCF client, and tracks the logged-in user through the
 * ISessionChangeListener notifications. Init opens the channel, registers the session and starts a
 * keep-alive timer; a failed ping marks the connection broken for good, releases pending waiters
 * on the callback handler and rethrows the failure on the dispatcher captured at construction.
 * LogIn and Authenticate obtain a waiter task from the callback handler, send the request, then
 * await that task. A per-user persisted flag marks a logout in progress so that a later LogIn can
 * detect one that never finished. Dispose or the finalizer unregisters the session and releases
 * the timer and client exactly once.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Threading;
using AppInfo;
using NormeRex.Security.Common;
using NormeRex.Security.Common.Exceptions;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.PlugIns;

namespace NormeRex.Security.XmlAuthentication
{
    /// <summary>
    ///    Implementation of <see cref="DelegatedAuthentication"/> based on the authentication server.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed partial class DelegatedAuthentication : XmlAuthenticationBase, ISessionChangeListener
    {
        #region Private members

        /// <summary>
        /// Timer interval for System.Timers.Timer, which is in milliseconds, so a ping is attempted
        /// about every 0.9 seconds while the connection is healthy.
        /// </summary>
        private const int KeepAliveInterval = 900;
        /// <summary>
        /// Key of the per-user flag that LogOutSessionAsync sets before calling the server and
        /// clears in its finally block; ValidateAuthenticationState reads it to find a logout that
        /// was interrupted.
        /// </summary>
        private const string UseLogOutSessionName = "LogOutSessionStarted";

        private readonly System.Timers.Timer _keepAlive;
        private readonly Dispatcher _dispatcher;

        private bool _isBroken;    // Indicates whether there is a communication error with the server.
        /// <summary>
        /// Set only inside Cleanup under the lock; public entry points check it and return early
        /// instead of touching the released client.
        /// </summary>
        private bool _disposed;
        private ISecurityOptions _securityOptions;
        /// <summary>
        /// Resolved from the same container entry that the client factory wraps as the callback
        /// InstanceContext, so its waiter tasks observe the server's callbacks.
        /// </summary>
        private readonly AuthenticationCallbackHandler _brokenConnectionHandler;
        private readonly AuthenticatedProxy<IAuthenticationService> _authenticationServiceClient;
        /// <summary>
        /// Sent with every service call so the server can tell this process's OS session apart from
        /// others.
        /// </summary>
        private readonly int _sessionId = Process.GetCurrentProcess().SessionId;

        /// Gets the authentication service client.
        private IAuthenticationService _authClient => _authenticationServiceClient.Client;

        #endregion


        #region Construction

        /// <summary>
        /// Initialises a new instance of the <see cref="DelegatedAuthentication"/> class.
        /// </summary>
        public DelegatedAuthentication(IDependencyContainer container)
            : base(container)
        {
            // Raises the pool minimum to 32 worker and 32 I/O threads so new threads start without
            // ramp-up delay; Init, Authenticate and the keep-alive ping all block a thread while
            // other pool work runs.
            ThreadPool.SetMinThreads(32, 32);
            // AutoReset is left at its default of true, and Elapsed fires on a pool thread, so
            // KeepAlive guards against overlap itself.
            _keepAlive = new System.Timers.Timer(KeepAliveInterval);
            _keepAlive.Elapsed += KeepAlive_Elapsed;
            // Dispatcher of the constructing thread; OnKeepAliveCompromised rethrows on it, so the
            // thread that builds this object is where connection failures surface.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Registered before the client factory exists, so anything resolving
            // ISessionChangeListener gets this instance.
            container.RegisterInstance<ISessionChangeListener>(this);

            // Registrations that already exist are kept, so a handler or client registered
            // beforehand is used instead of these defaults.
            if (!Container.IsRegistered<AuthenticationCallbackHandler>())
            {
                Container.RegisterSingleton<AuthenticationCallbackHandler>();
            }

            if (!Container.IsRegistered<IAuthenticationService>())
            {
                // Builds a duplex client whose callback context wraps the handler, so server
                // callbacks arrive at the same handler this class waits on.
                Container.RegisterFactory<IAuthenticationService>(
                    c => new SyncServiceClients.AuthenticationServiceClient(
                        new InstanceContext(c.Resolve<AuthenticationCallbackHandler>())
                    )
                );
            }

            _brokenConnectionHandler = Container.Resolve<AuthenticationCallbackHandler>();
            _authenticationServiceClient = new AuthenticatedProxy<IAuthenticationService>(container, this);
        }
        #endregion


        #region IPlatformSecurity members

        /// <summary>
        /// Indicates whether multiple concurrent sessions are supported.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if multiple sessions support is enabled; <see langword="false"/> otherwise.
        /// </returns>
        public override bool IsSessionSupported
        {
            get { return true; }  
        }

        /// <summary>
        /// Should be called before the object is used by any other code.
        /// </summary>
        public override bool Init()
        {
            // Runs the async work on the pool and blocks; awaiting directly on a caller with a
            // synchronization context such as the UI thread could deadlock while its continuation
            // waits for that blocked thread.
            var initTask = Task.Run(() => InitAsync());
            initTask.Wait();
            return initTask.Result;
        }

        async private Task<bool> InitAsync()
        {
            // A null user state means registration produced no session, so Init reports false and
            // the keep-alive timer is never started.
            var userState = await RegisterClientAsync();

            if (userState != null)
            {
                SetLoggedInUser(userState.UserName, userState.UserId);
                IsSuspended = userState.IsSuspended;
                _keepAlive.Start();
                return true;
            }

            return false;
        }

        async private Task<UserState> RegisterClientAsync()
        {
            Log.Debug($"{GetType()}.RegisterClient");

            // Opens the channel only when it is still in the Created state; a channel in any other
            // state is passed to the proxy unchanged.
            var channel = (ICommunicationObject) _authClient;
            if (channel.State == CommunicationState.Created)
            {
                Log.Debug("DelegatedAuthentication.OpenChannel");
                channel.Open();
            }

            return await _authenticationServiceClient.InvokeAsync(_ => _.RegisterClient(_sessionId), "RegisterClient");
        }

        /// <summary>
        /// Stores the specified security options in the security subsystem.
        /// </summary>
        public override void ApplySecurityOptions(ISecurityOptions securityOptions)
        {
            // Must be set before a login can succeed, because PerformLoginAsync reads
            // SessionDuration from these options once the user is logged in.
            this._securityOptions = securityOptions;
        }

        /// <summary>
        /// Logs the user in the security system, either with the discovered credentials, or using interactive login.
        /// </summary>
        /// <param name="autologin">
        /// A value indicating whether the login procedure should 
        /// attempt to automatically discover the present user.
        /// </param>
        /// <param name="requestOnly">
        /// Indicates whether only server should be asked to log in, if present user is already
        /// logged in. Otherwise, if already logged in, <see langword="true"/> is returned immediately.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the user was successfully logged in, <see langword="false"/> otherwise.
        /// </returns>
        public override async Task<bool> LogIn(bool autologin, bool requestOnly = false)
        {
            Log.Debug($"{GetType()}.{nameof(LogIn)}({autologin}, {requestOnly})");

            // Runs on the pool and throws AuthenticationStateCorruptedException when an earlier
            // logout left its flag set while a user is still logged in, so LogIn fails with that
            // exception instead of logging in.
            await Task.Run(ValidateAuthenticationState);

            return await PerformLoginAsync(autologin, requestOnly);
        }

        async private Task<bool> PerformLoginAsync(bool autologin, bool requestOnly = false)
        {
            Log.Debug($"{GetType()}.{nameof(PerformLoginAsync)}({autologin}");

            if (_disposed)
            {
                return false;
            }

            // Take a temporary snapshot of state - check if already logged in.
            bool isLoggedInOld = IsLoggedIn;

            // Both waiters are created before RequestLogIn is sent, so a state change the server
            // reports immediately after the request is not missed.
            var tokenTask = _brokenConnectionHandler.WaitForLogoutState();
            var loginTask = _brokenConnectionHandler.WaitForLoginState();

            Log.Trace($"{nameof(PerformLoginAsync)}: invoke login.");

            await _authenticationServiceClient
                .InvokeVoidAsync(_ => _.RequestLogIn(_sessionId, autologin), false, "PerformLoginAsync")
                .ConfigureAwait(false);

            // Returns as soon as the request is sent, without waiting for any login or logout
            // result.
            if (requestOnly)
            {
                return true;
            }

            // While suspended, autologin fails at once; interactive login waits only for the login
            // state, and a failure of that waiter propagates to the caller rather than being
            // logged.
            if (IsSuspended)
            {
                Log.Trace($"{nameof(PerformLoginAsync)}: suspended.");
                if (autologin)
                {
                    Log.Info("Autologin is unavailable while the logged in user is suspended.");
                    return false;
                }

                Log.Trace($"{nameof(PerformLoginAsync)}: await loginTask");
                await loginTask;

                Log.Trace($"{nameof(PerformLoginAsync)}: return {IsLoggedIn}");
                return IsLoggedIn;
            }

            // When a user was already logged in, execution does not return here; with autologin it
            // first waits for the logout and then for the new login, for example user A is logged
            // out before the discovered user is logged in.
            if (isLoggedInOld)
            {
                Log.Debug($"{nameof(PerformLoginAsync)}: was logged in, return true immediately.");
                if (autologin)
                {
                    Log.Trace(
                        $"{nameof(PerformLoginAsync)}: wait for log out to then log in, because anonymous.");
                    await tokenTask;
                }
            }

            Log.Debug($"{nameof(PerformLoginAsync)}: waiting for logged in event.");
            // Failures of the login waiter are logged and swallowed; the result comes from
            // IsLoggedIn, which NotifyUserLoggedIn may have set meanwhile.
            try
            {
                await loginTask;
                Log.Debug($"{nameof(PerformLoginAsync)}: received login result");
            }
            catch(Exception exc)
            {
                Log.Error($"{nameof(PerformLoginAsync)}: event waiter failed.", exc);
            }

            Log.Debug($"{nameof(PerformLoginAsync)}: IsLoggedIn: {IsLoggedIn}");
            // Only after a successful login is the session duration from the stored security
            // options sent to the server.
            if (IsLoggedIn)
            {
                await _authenticationServiceClient.InvokeVoidAsync(
                    _ => _.UpdateInterval(_sessionId, _securityOptions.SessionDuration),
                    true, "PerformLoginAsync");
            }

            return IsLoggedIn;
        }


        /// <summary>
        /// Logs out the identity.
        /// </summary>
        public override async Task<bool> LogOut()
        {
            Log.Debug(nameof(LogOut));

            Log.Debug($"Disposed: {_disposed}");
            if (_disposed)
            {
                return true;
            }

            // Local user state is cleared before the server call, so IsLoggedIn is false even when
            // the server logout fails.
            ClearLoggedInUser();

            return await LogOutSessionAsync();
        }

        async private Task<bool> LogOutSessionAsync()
        {
            try
            {
                // The flag is persisted before the call, so if the process ends mid-logout it
                // stays true and the next LogIn detects the unfinished logout.
                PrimitiveStorage.User.MAD.SetBool(UseLogOutSessionName, true); // Enable this client (session) for log out.

                await _authenticationServiceClient.
                    InvokeVoidAsync(_ => _.LogOut(_sessionId), false, "RequestLogOut");
            }
            catch (Exception exc)
            {
                Log.Debug("Failed to complete logout operation.", exc);
                // The finally block still resets the flag on this failure path.
                return false;
            }
            finally
            {
                PrimitiveStorage.User.MAD.SetBool(UseLogOutSessionName, false); // Restore to default.
            }

            return true;
        }

        private void ValidateAuthenticationState()
        {
            Log.Trace($"{GetType()}.{nameof(ValidateAuthenticationState)}()");
            var logOutSessionStarted = PrimitiveStorage.User.MAD.GetBool(UseLogOutSessionName, false);

            Log.Trace($"IsLoggedIn={IsLoggedIn}({LoggedInIdentityName});isLoggingOut={logOutSessionStarted}");
            if (!logOutSessionStarted)
            {
                return;
            }

            {
                // A set flag with a user still logged in stops the keep-alive, starts a new logout
                // whose task is not awaited, and throws so the pending login is abandoned.
                if (IsLoggedIn)
                {
                    _keepAlive.Stop();
                    var result = LogOut();
                    throw new AuthenticationStateCorruptedException(
                        "Previous session was not logged out successfully. If the problem occurs again, please restart the system and try again.");
                }

                // No need to log out ...
                PrimitiveStorage.User.MAD.SetBool(UseLogOutSessionName, false);
            }
        }

        /// <summary>
        /// Authenticates the specified user at the authentication server.
        /// </summary>
        public override bool Authenticate(string userName, string password)
        {
            Log.Debug(nameof(Authenticate));
            return RunSynchronously(async () => await AuthenticateAsync(userName, password));
        }

        async private Task<bool> AuthenticateAsync(string userName, string password)
        {
            // The waiter is obtained before the request for the same reason as in
            // PerformLoginAsync; failures of the request itself propagate, while failures of the
            // waiter return false.
            var authenticationTask = _brokenConnectionHandler.WaitForAuthentication();
            Log.Trace($"{GetType()}.{nameof(AuthenticateAsync)}");

            await _authenticationServiceClient
                .InvokeVoidAsync(_ => _.RequestAuthenticate(_sessionId, userName, password),
                    false, $"{nameof(AuthenticateAsync)}");

            try
            {
                var result = await authenticationTask;

                Log.Trace($"{GetType()}.{nameof(AuthenticateAsync)} completed.");

                return result;
            }
            catch (Exception exc)
            {
                Log.Error("Failed to authenticate.", exc);
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is a delegated authentication service.
        /// </summary>
        public override bool IsDelegated
        {
            get { return true; }
        }

        /// <summary>
        /// Determines whether password for the specified identity has expired.
        /// </summary>
        /// <param name="identityName">Name of the identity, the password of which is tested for expiration.</param>
        /// <returns><see langword="true"/> if the password has expired; otherwise, <see langword="false"/>.</returns>
        public override bool IsPasswordExpired(string identityName)
        {
            // Always reports the password as not expired.
            return false;
        }

        #endregion

                         
        /// <summary>
        /// Sends a fire-and-forget ClientReset with a fresh reference, skipped once disposed or
        /// broken; the task is never awaited, so its failures do not reach the caller.
        /// </summary>
        public override void ResetLogOutTimeOutTimer()
        {
            if (_disposed)
            {
                return;
            }

            if (_isBroken)
            {
                return;
            }

            var reference = ShortGuid.NewGuid();
            var resetTask = _authenticationServiceClient.InvokeVoidAsync(
                _ => _.ClientReset(_sessionId, reference.ToString()),
                false, "ResetLogOutTimeOutTimer");  // Fire & forget.
        }

        /// <summary>
        /// Validates the state of the connection with the authentication server.
        /// </summary>
        public override bool ValidateState()
        {
            Log.Trace("DelegatedAuthentication.ValidateState");

            try
            {
                // Once a ping has failed, this stays false, since _isBroken is not reset anywhere
                // in this class.
                if (_isBroken)
                {
                    return false;
                }

                if (_disposed)
                {
                    Log.Trace("DelegatedAuthentication is disposed already.");
                    return false;
                }

                // Thrown inside the try, so like every failure here it is logged and turned into
                // false; ValidateState itself does not throw.
                if (_authClient == null || _keepAlive == null)
                {
                    throw new ObjectNotInitialisedException();
                }

                var state = ((ICommunicationObject) _authClient)?.State;
                // Faulted, Closing and Closed count as unavailable; Created, Opening and Opened
                // pass.
                if (state == CommunicationState.Faulted
                    || state == CommunicationState.Closing
                    || state == CommunicationState.Closed)
                {
                    throw new AuthenticationServiceCallException(
                        $"Authentication service is unavailable for {_sessionId}. Communication state: {state}");
                }

                Log.Trace($"DelegatedAuthentication.ValidateState - Passed (Session ID: {_sessionId}, Communication state: {state})");
                return true;
            }
            catch (Exception exc)
            {
                Log.Error("DelegatedAuthentication state is not valid.", exc);
                return false;
            }
        }

        #region Registering/unregistering with server

        // Clean-up of the resources being used by this instance.
        private void Cleanup()
        {
            Log.Debug("Disposing of the DelegatedAuthentication instance...");

            // Locks the same object as KeepAlive, so a ping and cleanup never overlap; the
            // _disposed check makes repeated calls from Dispose and the finalizer do nothing.
            lock (this)
            {
                if (_disposed)
                {
                    return;
                }

                // The state is read before unregistering, so DisposeClientIfNeeded decides from
                // the channel state as it was before that call.
                var state = ((ICommunicationObject) _authClient)?.State;
                Log.Debug($"ReleaseUnmanagedResources (state: {state})");

                // Unregistering happens first while the channel may still be usable; its errors
                // are logged and do not stop the rest of the cleanup.
                UnregisterClientWithService();
                try
                {
                    DisposeKeepAliveTimer();
                    DisposeClientIfNeeded(state);
                }
                catch (Exception exc)
                {
                    Log.Error($"Failure during {GetType()} destruction routine.", exc);
                }
                
                // Set even when disposal failed, so cleanup is never retried.
                _disposed = true;
            }
        }

        private void DisposeClientIfNeeded(CommunicationState? state)
        {
            Log.Debug("Disposing of the service client, if not yet.");

            // A WCF client that is faulted, closing or closed is left alone, since disposing a
            // faulted WCF client throws.
            if (state == CommunicationState.Faulted
                || state == CommunicationState.Closing
                || state == CommunicationState.Closed)
            {
                return;
            }

            ((IDisposable) _authClient)?.Dispose();
        }

        private void DisposeKeepAliveTimer()
        {
            Log.Debug("Disposing of the keep alive timer...");
            if (_keepAlive != null)
            {
                // The handler is detached before disposal so no further Elapsed events reach this
                // instance.
                _keepAlive.Elapsed -= KeepAlive_Elapsed;
                _keepAlive.Dispose();
            }
        }

        private void UnregisterClientWithService()
        {
            try
            {
                Log.Debug("Invoking UnregisterClient");
                // Synchronous call that blocks the calling thread, including the finalizer thread
                // when called from there.
                _authenticationServiceClient.InvokeVoid(_ => _.UnregisterClient(_sessionId), false, "UnregisterClient");
                Log.Debug("Invoked UnregisterClient");
            }
            catch (Exception exc)
            {
                Log.Error("UnregisterClient failed to execute.", exc);
            }
        }
        #endregion


        public override void Dispose()
        {
            Cleanup();
            // Cleanup has already run, so the finalizer is suppressed to avoid a second pass.
            GC.SuppressFinalize(this);
        }

        private void KeepAlive_Elapsed(object sender, ElapsedEventArgs e)
        {
            KeepAlive();
        }

        private void KeepAlive()
        {
            if (_isBroken)
            {
                return;
            }

            if (_disposed)
            {
                return;
            }

            lock (this)
            {
                try
                {
                    // The timer is disabled during the blocking ping so elapsed events do not pile
                    // up, and re-enabled only after success, so a failed ping leaves it off.
                    _keepAlive.Enabled = false;
                    var reference = ShortGuid.NewGuid();
                    _authenticationServiceClient.InvokeVoid(
                        _ => _.ClientPing(_sessionId, reference.ToString()),
                        true, "Ping");
                    _keepAlive.Enabled = true;
                    return;
                }
                catch (Exception exc)
                {
                    // If another thread already marked the connection broken, the failure is not
                    // reported a second time.
                    if (_isBroken)
                    {
                        return;
                    }

                    OnKeepAliveCompromised(exc);
                    return;
                }
            }
        }

        private void OnKeepAliveCompromised(Exception exc)
        {
            Log.Trace($"{GetType()}.KeepAlive Compromised:", exc);

            // Marking broken makes KeepAlive, ResetLogOutTimeOutTimer and ValidateState stop
            // early, and ReleaseWaiters lets pending login and authentication awaits finish
            // instead of waiting forever.
            _isBroken = true;
            _keepAlive.Stop();

            _brokenConnectionHandler.ReleaseWaiters();

            Log.Trace($"_dispatcher.BeginInvoke(new Action(() => throw exc), DispatcherPriority.Send);");
            // Rethrows the original exception inside a dispatcher callback at Normal priority, so
            // it surfaces as an unhandled exception on the dispatcher's thread.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                Log.Trace("About to throw an exception in UI thread.");
                throw exc;
            }), DispatcherPriority.Normal);
        }

        #region ISessionChangeListener members

        void ISessionChangeListener.NotifyUserLoggedIn(string userName, string userId)
        {
            SetLoggedInUser(userName, userId);
        }

        void ISessionChangeListener.NotifySuspensionChanged(bool isSuspensionConfirmed)
        {
            // The server's confirmation replaces the local suspension state, which
            // PerformLoginAsync consults.
            IsSuspended = isSuspensionConfirmed;
        }

        void ISessionChangeListener.NotifyLoggedOut()
        {
            // A logout notification clears both the user and suspension, so the next login is not
            // treated as suspended.
            ClearLoggedInUser();
            this.IsSuspended = false;
        }

        void ISessionChangeListener.NotifySessionChanged(string userName, string userId, SessionChangedState state)
        {
            // Pass the change on to a client to raise an UI-related event.
            RaiseUserStateChanged(
                new UserStateChangedEventArgs(userName, userId, state, string.Empty));
        }

        #endregion


#region Finalizer

        // Finalizer.
        ~DelegatedAuthentication()
        {
            // Runs the same cleanup as Dispose, including the synchronous unregister call, on the
            // finalizer thread.
            Cleanup();
        }
#endregion
    }
}
