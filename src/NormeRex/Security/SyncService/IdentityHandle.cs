/*
 * Manages one interactive session's sign-in state and the authentication controller process that
 * runs in that session. Any request to the controller first checks or launches the process, then
 * blocks on _controllerIsConnected until the controller calls Register with its control callback.
 * Login and resume requests, and messages, also wait while the session is locked. Client callbacks
 * are kept in _clients, each with a DelayOperationEngine lifetime; when the last one goes, the
 * user may be logged out. The suspend timer either suspends the user or asks for a timeout logout,
 * and each user-state change is sent to every client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Helpers;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Interfaces;
using Timer = NormeRex.Security.Common.AuthenticationTimeOutTimer;

namespace NormeRex.Security.SyncService
{
    public sealed class IdentityHandle : IDisposable
    {
        private const string AuthenticationControllerAssemblyName = "AuthenticationControllerAssemblyName";
        private const string AuthenticationControllerAssemblyIsInvalid = "Authentication Controller assembly is invalid.";
        /// <summary>
        /// Lifetime given to each client's DelayOperationEngine. A client whose engine elapses is
        /// unregistered, so clients must keep pinging through ResetClientTimeout or receive
        /// notifications, which restart the engine.
        /// </summary>
        private const int EnsureCallbackTimeout = 30000;
        /// <summary>
        /// Resolved once in the static constructor and shared by every session's handle.
        /// </summary>
        private static readonly string AuthenticationControllerAssemblyPath;
        /// <summary>
        /// File name without extension of the controller path; IsMustBeKilled matches running
        /// processes against it, ignoring case.
        /// </summary>
        private static readonly string ProcessName;
        /// <summary>
        /// Starts signaled. OnSessionChanged resets it on lock and sets it on unlock; login and
        /// resume requests and messages to the controller block on it.
        /// </summary>
        private readonly ManualResetEvent _isReadyReceiveRequest = new ManualResetEvent(true);
        /// <summary>
        /// Starts unsignaled. Set only by Register(IAuthenticationControlCallback); reset when a
        /// new controller process is launched or the current one is removed. Every controller
        /// request waits on it with no timeout.
        /// </summary>
        private readonly ManualResetEvent _controllerIsConnected = new ManualResetEvent(false);
        /// <summary>
        /// Maps each client callback to the engine that tracks its lifetime; the key is also the
        /// target of every state notification.
        /// </summary>
        private readonly ConcurrentDictionary<IAuthenticationServiceCallback, DelayOperationEngine> _clients
            = new ConcurrentDictionary<IAuthenticationServiceCallback, DelayOperationEngine>();
        private readonly Timer _suspendTimer;
        private readonly int _sessionId;
        private IAuthenticationControlCallback _controlCallback;
        private readonly ILog _log;
        private readonly SessionProcessLauncher _processHelper;
        private string _userIdentityName;
        private string _userId;
        private bool _isSuspended;
        private bool _isAnonymous;
        private Process _controllerProcess;

        /// <summary>
        /// Deferred work set by OnPowerSuspended and run once by the next unlock in
        /// OnSessionChanged.
        /// </summary>
        private Action _powerResumeAction;
        private bool _isDisposed;
        /// <summary>
        /// Makes a nested or concurrent call to CheckOrLaunchAuthenticationController return at
        /// once while a check is in progress.
        /// </summary>
        private bool _isControllerStarting;
        /// <summary>
        /// Lets only one client-ping controller check run at a time; later pings return at once
        /// while it is active.
        /// </summary>
        private bool _isUserStatusCheckActive;

        /// <summary>
        /// A relative path from the AuthenticationControllerAssemblyName app setting is combined
        /// with the directory of the executing assembly. For example, a setting of "Auth\Ctl.exe"
        /// becomes "&lt;assembly dir&gt;\Auth\Ctl.exe" and ProcessName "Ctl". If the file does not
        /// exist, the thrown FaultException fails type initialization, so every later use of
        /// IdentityHandle throws TypeInitializationException.
        /// </summary>
        static IdentityHandle()
        {
            AuthenticationControllerAssemblyPath = ConfigurationManager.AppSettings[AuthenticationControllerAssemblyName];
            if (!Path.IsPathRooted(AuthenticationControllerAssemblyPath))
            {
                var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (path != null)
                {
                    AuthenticationControllerAssemblyPath = Path.Combine(path, AuthenticationControllerAssemblyPath);
                }
            }

            ProcessName = Path.GetFileNameWithoutExtension(AuthenticationControllerAssemblyPath);

            if (!File.Exists(AuthenticationControllerAssemblyPath))
            {
                throw new FaultException(AuthenticationControllerAssemblyIsInvalid);
            }
        }

        /// <summary>
        /// A null log throws before anything else is built. The timer and the process launcher
        /// share this log, and the timer's TimeOut event drives OnSuspendTimerTick until
        /// DisposeCore detaches it.
        /// </summary>
        public IdentityHandle(int sessionId, ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _suspendTimer = new Timer(Log);
            _processHelper = new SessionProcessLauncher(Log);
            Log.Debug($"IdentityHandle for session: {sessionId}");

            _sessionId = sessionId;

            _suspendTimer.TimeOut += OnSuspendTimerTick;
        }

        private ConcurrentDictionary<IAuthenticationServiceCallback, DelayOperationEngine> Callbacks => _clients;

        private ILog Log => _log;

        private SessionProcessLauncher ProcessHelper => _processHelper;

        private string UserIdentityName
        {
            get => _userIdentityName;
            set => _userIdentityName = value;
        }

        private string UserId
        {
            get => _userId;
            set => _userId = value;
        }

        private bool IsSuspended
        {
            get => _isSuspended;
            set => _isSuspended = value;
        }

        /// <summary>
        /// A user counts as logged in only while a non-empty identity name is stored;
        /// UpdateCurrentUserState clears it for non-authenticated states.
        /// </summary>
        private bool IsLoggedIn => !string.IsNullOrEmpty(UserIdentityName);

        /// <summary>
        /// True only for a named, non-anonymous, not yet suspended user. For example, an anonymous
        /// login or an already suspended user gives false, so the timer is stopped and its tick
        /// does nothing.
        /// </summary>
        private bool CanBeSuspended => IsLoggedIn && !IsAnonymous && !IsSuspended;

        private bool IsAnonymous
        {
            get => _isAnonymous;
            set => _isAnonymous = value;
        }

        #region Timeout issues
        public void UpdateInterval(int interval)
        {
            // Only passes the new interval to the timer; whether it is running is decided by
            // UpdateSuspendTimer.
            _suspendTimer.UpdateInterval(interval);
            Log.Debug($"Session timeout interval updated to {interval} for UserName: '{_userIdentityName}'.");
        }
        #endregion

        #region Controller Management
        /// <summary>
        /// Handles three cases. A launched but unregistered process is left to connect. A
        /// registered controller whose callback channel is Opened is reused. Otherwise any old
        /// process is killed in the background and a new one is launched. The caller then waits on
        /// _controllerIsConnected, which only Register sets.
        /// </summary>
        private void CheckOrLaunchAuthenticationController()
        {
            if (_isControllerStarting)
            {
                return;
            }

            try
            {
                _isControllerStarting = true;

                Log.Trace("CheckOrLaunchAuthenticationController()");

                // A launched process that has not registered yet is left to connect.
                if (_controllerProcess != null && !_controllerIsConnected.WaitOne(0))
                {
                    Log.Trace("Controller process is launched and awaiting connection.");
                    return;
                }

                // A registered process is reused only while its callback channel is Opened. In
                // any other state it is replaced.
                if (_controllerProcess != null)
                {
                    Log.Trace("Controller process is already connected.");
                    var controllerChannel = _controlCallback as ICommunicationObject;

                    if (controllerChannel != null)
                    {
                        if (controllerChannel.State == CommunicationState.Opened)
                        {
                            Log.Trace("Existing controller instance is valid and will  be re-used.");
                            return;
                        }
                    }

                    Log.Debug(
                        $"Existing controller instance is inaccessible (State: {controllerChannel?.State}) " +
                        $"and will be re-started.");

                    // The old process is killed on a pool thread, so the caller does not wait
                    // through up to three 400 ms retries. Its Exited handler is detached first;
                    // otherwise its exit would run RemoveCurrentController and clear
                    // _controllerProcess, which by then points to the new process.
                    var arguments = _controllerProcess;
                    ThreadPool.QueueUserWorkItem(state =>
                        {
                            var arguments1 = (Process)state;

                            Log.Debug("Manually killing the current authentication controller instance.");
                            arguments1.Exited -= OnExited;
                            _controlCallback = default(IAuthenticationControlCallback);

                            TryKillAuthenticationControllerProcess(arguments1);
                        },
                        arguments);
                }

                // Run the process
                _controllerProcess = TryLaunchAuthenticationController(AuthenticationControllerAssemblyPath);

                // On a failed launch the method returns without resetting _controllerIsConnected,
                // and nothing else is changed.
                if (_controllerProcess == null)
                {
                    Log.Error($"Controller process was not started. Last Error: {SessionProcessLauncher.GetLastError()}");
                    return;
                }

                // Register with the controller when available
                _controllerIsConnected.Reset();

                // Process raises Exited only when EnableRaisingEvents is true. OnExited then
                // clears the controller state, so the next request launches a fresh one.
                _controllerProcess.EnableRaisingEvents = true;
                _controllerProcess.Exited += OnExited;

                Log.Debug("Controller process has started. Awaiting connection...");
            }
            finally
            {
                // Runs on every early return too, so a later call can check again.
                _isControllerStarting = false;
            }
        }

        private Process TryLaunchAuthenticationController(string path)
        {
            try
            {
                Log.Debug("Service Run - Launch Controller");
                // Any launch exception is logged and turned into a null result, which
                // CheckOrLaunchAuthenticationController treats as "not started".
                return ProcessHelper.LaunchProcessForSession(path, _sessionId);
            }
            catch (Exception e)
            {
                Log.Error("Exception occurred during the controller launch.", e);
                return default(Process);
            }
        }

        private void KillController()
        {
            // Kills every process in this session whose name matches the controller, not only
            // _controllerProcess. The tracked process keeps its OnExited handler, so its exit
            // still goes through RemoveCurrentController.
            var processes = Process.GetProcesses().Where(IsMustBeKilled);

            foreach (var process in processes)
            {
                TryKillAuthenticationControllerProcess(process);
            }
        }

        /// <summary>
        /// A null process counts as success. Kill is tried up to four times (refCount 3, 2, 1, 0),
        /// with a 400 ms sleep after each of the first three failures. That gives at most about 1.2
        /// s of waiting before false is returned.
        /// </summary>
        private bool TryKillAuthenticationControllerProcess(Process process)
        {
            if (process == null)
            {
                Log.Warn("Inside TryKillAuthenticationControllerProcess but the arg is null.");
                return true;
            }

            Log.Debug($"Inside TryKillAuthenticationControllerProcess for process ID: {process.Id} Name: {process.ProcessName}.");

            var refCount = 3;

            while (true)
            {
                try
                {
                    Log.Debug($"Killing {process.Id}, tries left: {refCount}");
                    process.Kill();
                    Log.Debug($"Killed {process.Id}");
                    return true;
                }
                catch (Exception ex)
                {
                    if (refCount > 0)
                    {
                        refCount--;
                        Thread.Sleep(400);
                        continue;
                    }

                    Log.Error(
                        $"Failed to kill current authentication controller instance (process ID: {process.Id}).",
                        ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Event onExited.Now, the authentication controller was crushed or self-closed.
        /// Reset the _controllerIsConnected
        /// </summary>
        private void OnExited(object sender, EventArgs e)
        {
            // Resets the connection gate and drops the callback and process, so the next request
            // launches a new controller.
            Log.Error("AuthController process has exited.");
            RemoveCurrentController();
        }

        /// <summary>
        /// Find the authentication process running within the current session.
        /// </summary>
        private bool IsMustBeKilled(Process process)
        {
            // Reading SessionId or ProcessName can throw, for example for a process that has
            // already exited; any exception counts as no match.
            try
            {
                if (process.SessionId != _sessionId)
                {
                    return false;
                }

                return string.Equals(process.ProcessName, ProcessName, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Callback from the authentication control on initial connection
        /// </summary>
        /// <param name="callback">Intent to Authentication Controller; to launch, close, etc.</param>
        /// <returns>State of user on successful connection</returns>
        public UserState Register(IAuthenticationControlCallback callback)
        {
            // The callback is stored before the gate is set, so threads released by Set see the
            // new callback when they call it.
            _controlCallback = callback;
            Log.Debug($"A control callback is connected successfully for {_sessionId} session.");

            // Release any pending operations
            // N.B. RequestAuthAction and RequestDIalogToFrontAsync depend on this handle
            _controllerIsConnected.Set();
            Log.Debug("Controller is connected. Request processing can continue.");

            // Gives the newly connected controller the current user, id and suspended flag.
            return new UserState(_userIdentityName, _userId, _isSuspended);
        }
        #endregion

        #region Registration
        /// <summary>
        /// Register a client callback with the parent/control
        /// </summary>
        /// <param name="callback">Callback that wants to get notifications from this channel</param>
        /// <returns>The user State to initialize the localized state of the client as needed</returns>
        public UserState Register(IAuthenticationServiceCallback callback)
        {
            Log.Debug($"Register client. #{_sessionId} session.");

            // Each client gets its own lifetime engine, and when it elapses the client unregisters
            // itself. If the same callback is already registered, TryAdd fails and the existing
            // entry and engine stay in place; the current state is still returned.
            var clientContext = new DelayOperationEngine(EnsureCallbackTimeout);
            clientContext.Elapsed += async state =>
            {
                Log.Debug("Callback lifetime elapsed. Unregistering...");
                await Unregister(callback);
            };

            // Add the callback to the list of observers
            var result = _clients.TryAdd(callback, clientContext);
            Log.Debug($"Registers. Total of #{_clients.Count} clients.");

            // Tell the client about the current user state
            Log.Debug($"Sending state: {_userIdentityName};{_userId};{_isSuspended}");
            return new UserState(_userIdentityName, _userId, _isSuspended);
        }

        /// <summary>
        /// Remove a client callback from the collection
        /// </summary>
        /// <param name="callback">Callback to remove - if it was registered...</param>
        public async Task Unregister(IAuthenticationServiceCallback callback)
        {
            Log.Debug(
                $"Unregister Client is called for session: {_sessionId}. Callback is null: {ReferenceEquals(callback, null)}");

            // A null callback is ignored entirely, including the no-active-clients check.
            if (!ReferenceEquals(callback, null))
            {
                Log.Debug("Removing the callback...");
                DelayOperationEngine clientContext;

                if (_clients.TryRemove(callback, out clientContext))
                {
                    Log.Debug("The callback is removed, disposing of the DOE...");
                    // The engine is stopped before disposal so its Elapsed handler does not call
                    // Unregister again for a removed client.
                    clientContext.Stop();
                    clientContext.Dispose();

                    Log.Debug(
                        $"A client callback is unregistered successfully. Clients: {_clients.Count} for {_sessionId} session.");
                }
                else
                {
                    Log.Debug(
                        $"A client callback was not unregistered. Clients: {_clients.Count} for {_sessionId} session.");
                }

                // Runs whether or not the callback was found, so removing the last client can log
                // the user out.
                await ProcessNoActiveClientsCase();
            }
        }

        /// <summary>
        /// Checks the client registrations and logs the user out when no client is left.
        /// </summary>
        public async void ValidateActiveClients()
        {
            // async void: the caller cannot await this check or observe its exceptions.
            await ProcessNoActiveClientsCase();
        }

        /// <summary>
        /// Process logic when there are no active clients attached:
        /// - an anonymous or suspended user is logged out,
        /// - any other user is logged out when the suspend timer is not running.
        /// </summary>
        private async Task ProcessNoActiveClientsCase()
        {
            if (!IsLoggedIn)
            {
                return;
            }

            Log.Trace(
                $"ProcessNoActiveClientsCase(" +
                $"_clients.Count: {_clients.Count}, " +
                $"IsLoggedIn: {IsLoggedIn}, " +
                $"IsSuspended: {_isSuspended}, " +
                $"IsAutologin: {_isAnonymous}, " +
                $"_suspendTimer.IsAllowed: {_suspendTimer.IsAllowed})");

            // Returns while any client is still registered. With no clients left, the user is
            // logged out, either at once or on the next timer tick.
            if (_clients.Count != 0 || !IsLoggedIn)
            {
                return;
            }

            // An anonymous or suspended user is logged out as soon as the last client leaves.
            if (IsAnonymous || IsSuspended)
            {
                Log.Debug($"Logging out the current user {_userIdentityName};{_userId};{_isSuspended}");
                await ForceLogOut();
                return;
            }

            Log.Trace(
                $"Ensure that suspend timer is ticking or logout (currently: {_suspendTimer.IsRunning}).");
            // A normal user stays logged in while the suspend timer runs. Its tick then sees no
            // clients and asks the controller for SessionTimeOutAutoLogOut. If the timer is
            // stopped, the user is logged out now.
            if (!_suspendTimer.IsRunning)
            {
                await ForceLogOut();
            }
        }
        #endregion

        #region Authentication Management
        /// <summary>
        /// Relay an authentication request to the parent/controller
        /// </summary>
        /// <param name="sessionId">Authenticated session</param>
        /// <param name="anonymous">True - anonymously authenticate
        /// False - Challenge for username/password</param>
        public async Task RequestLogIn(int sessionId, bool anonymous)
        {
            Log.Debug(
                $"IdentityHandle.RequestLogIn({sessionId}, {anonymous}); " +
                $"IsSuspended: {_isSuspended}; IsAnonymous: {_isAnonymous}");

            // A suspended named user cannot start a new login; the existing dialog is brought to
            // the front instead.
            if (_isSuspended && !IsAnonymous)
            {
                Log.Debug("Current session is suspended.");
                Log.Debug("Try to bring current Authentication window to front");

                await RequestDialogToFrontAsync();
                return;
            }

            Log.Debug($"IdentityHandle.RequestLogIn anonymous: {anonymous}; for session: {sessionId}. ");

            // Counts as anonymous only if someone is actually logged in. For example, logged in
            // anonymously and asked for a named login: wasAnonymous true, anonymous false, so
            // LogOut runs first. With nobody logged in, wasAnonymous is false and no logout is
            // sent.
            var wasAnonymous = _isAnonymous && IsLoggedIn;
            _isAnonymous = anonymous;

            // force logout a currently signed-in user if switching between anonymous and non-
            if (IsLoggedIn && anonymous != wasAnonymous)
            {
                await LogOut();
            }

            // A named login asks the controller to prompt for credentials; an anonymous one asks
            // it to sign in without them.
            var type = !anonymous ? ControlHandle.RequestLogInUserSession : ControlHandle.LogInAnonymousSession;

            await RequestAuthActionAsync(type);
        }

        /// <summary>
        /// Client or the end-user has requested to log out of their authenticated session.
        /// </summary>
        public async Task LogOut()
        {
            Log.Debug($"LogOut for session: {_sessionId}. Clients: {_clients.Count}.");

            // Only asks the controller to log out; the local user state is not cleared here.
            await RequestAuthActionAsync(ControlHandle.LogOutSession);

            Log.Debug($"LogOut call completed, session: {_sessionId}");
        }

        /// <summary>
        /// Authenticate with user credentials. The authentication control will process this task
        /// </summary>
        /// <param name="userName">the username</param>
        /// <param name="password">the password</param>
        public async Task Authenticate(string userName, string password)
        {
            // AuthenticateImpl blocks until the controller connects, so it runs on a pool thread.
            // The returned task completes after the controller call has been made or has failed.
            var source = new TaskCompletionSource<string>();

            _ = ThreadPool.QueueUserWorkItem(
                                state =>
                                {
                                    AuthenticateImpl(state);
                                    source.SetResult(null);
                                },
                                new { userName, password });

            _ = await source.Task;
        }
        #endregion

        #region The suspend timer
        /// <summary>
        /// Update the current state of the suspend (time-out) timer
        /// </summary>
        public void UpdateSuspendTimer()
        {
            Log.Trace($"{nameof(UpdateSuspendTimer)}(); {nameof(CanBeSuspended)}: {CanBeSuspended}.");

            // Called after every state change and authentication result. The timer is stopped
            // whenever the user cannot be suspended, and Reset is called on it otherwise.
            if (!CanBeSuspended)
            {
                _suspendTimer.Stop();
            }
            else
            {
                _suspendTimer.Reset();
            }
        }
        #endregion

        #region Client-Service Communication
        /// <summary>
        /// Respond to an updated state of the user identity on the service.
        /// </summary>
        /// <param name="userIdentityName">The name of the user that was identified, if the authentication was successful</param>
        /// <param name="userId">The user ID of the user that was identified, if the authentication was successful</param>
        /// <param name="state">The state of the currently identified user</param>
        public async Task OnUserStateChanged(string userIdentityName, string userId, SessionChangedState state)
        {
            Log.Debug(
                $"{GetType()}.{nameof(OnUserStateChanged)}(). {_clients.Count} active clients.");
            Log.Debug($"Args: {userIdentityName};{userId};{state}");
            Log.Debug(
                $"Current state: {_userIdentityName};{_userId};{_isSuspended}");

            // Local state is updated before clients are notified, so a client registering during
            // the notification gets the new state.
            await
                    HandleUserStateChangedAsync(userIdentityName, userId, state);

            // Runs after the state update, so CanBeSuspended reflects the new user and suspended
            // flag.
            UpdateSuspendTimer();
        }
        
        /// <summary>
        /// Respond to an attempt to identify a user from credentials
        /// </summary>
        /// <param name="success"></param>
        public async Task HandleUserAuthenticated(bool success)
        {
            Log.Debug($"{nameof(IdentityHandle)}.{nameof(HandleUserAuthenticated)}(success: {success})");
            // All clients are notified in parallel; a client that throws is unregistered inside
            // NotifyCallbackAsync.
            await Task.WhenAll(_clients.Select(kvp => NotifyCallbackAsync(
                kvp,
                callback => callback.UserAuthenticated(success),
                nameof(IAuthenticationServiceCallback.UserAuthenticated))));
            UpdateSuspendTimer();
        }

        /// <summary>
        /// Holds back credential prompts while the session is locked and resumes pending work on unlock.
        /// </summary>
        /// <param name="locked">true if locked
        /// false if unlocked</param>
        public void OnSessionChanged(bool locked)
        {
            Log.Debug($"OnSessionChanged for session: {_sessionId}, locked: {locked}.");

            if (locked)
            {
                // Later login, resume and message requests block until the session is unlocked.
                _ = _isReadyReceiveRequest.Reset();

                return;
            }

            _ = _isReadyReceiveRequest.Set();

            // The pending action is run once and then dropped. It is an async lambda, so it is
            // started but not awaited here.
            _powerResumeAction?.Invoke();
            _powerResumeAction = null;
        }

        /// <summary>
        ///  Require that this user is logged out without timer considerations
        /// </summary>
        public void OnPowerSuspended()
        {
            // Nothing is done when no user is logged in, so no message is queued.
            if (!IsLoggedIn)
            {
                return;
            }

            // Clears the local user state without asking the controller, since the controller
            // processes are killed next.
            LogOutOnlyRegardlessOfSuspendState();

            KillController();

            // The logout notice is deferred until the next unlock, when a controller can be
            // relaunched and reached.
            _powerResumeAction = async () =>
            {
                await SendMessageAsync("Due to inactivity, you have been logged out of the application.");
            };
        }

        /// <summary>
        /// Restart the lifetime of a client and make sure that the authentication controller is available.
        /// </summary>
        /// <param name="client">The client that is still alive</param>
        public void ResetClientTimeout(IAuthenticationServiceCallback client)
        {
            Log.Trace("ResetClientTimeout - enter");

            DelayOperationEngine clientContext;
            // An unknown client gets no lifetime restart, but the controller check below is still
            // queued.
            if (_clients.TryGetValue(client, out clientContext))
            {
                Log.Trace("ResetClientTimeout - restart");
                clientContext.Restart();
            }

            // Runs on a pool thread because the check can block until a relaunched controller
            // registers.
            _ = ThreadPool.QueueUserWorkItem(CheckAuthenticationControllerOnClientPing);
        }

        private void CheckAuthenticationControllerOnClientPing(object state)
        {
            Log.Trace("IdentityHandle.ResetClientTimeout() - check auth controller");

            // Returns at once while another ping check is running.
            if (_isUserStatusCheckActive)
            {
                return;
            }

            if (!IsLoggedIn)
            {
                Log.Trace("User is not logged in to the session. Auth controller check is skipped.");
                return;
            }

            try
            {
                _isUserStatusCheckActive = true;

                CheckOrLaunchAuthenticationController();

                // A controller that is already connected needs nothing more.
                if (_controllerIsConnected.WaitOne(0))
                {
                    return;
                }

                // Waits with no timeout for a relaunched controller to register. A suspended user
                // then gets the resume dialog requested again from it.
                _ = _controllerIsConnected.WaitOne();

                if (IsSuspended)
                {
                    Log.Debug("Current logged in user is suspended, bring the dialog");
                    RequestAuthAction(ControlHandle.RequestResumeUserSessionOnTimeOut);
                }
            }
            catch (Exception ex)
            {
                Log.Debug("Error on Auth controller restart on client ping.", ex);
            }
            finally
            {
                _isUserStatusCheckActive = false;
            }
        }

        private void RemoveCurrentController()
        {
            // Resetting the gate first makes new requests wait for the next controller to register
            // instead of using a dropped callback.
            _controllerIsConnected.Reset();
            _controlCallback = default(IAuthenticationControlCallback);

            if (_controllerProcess != null)
            {
                _controllerProcess.Exited -= OnExited;
            }

            _controllerProcess?.Dispose();
            _controllerProcess = default(Process);
        }

        /// <summary>
        /// Respond to a timeout.
        /// </summary>
        /// <param name="timer"></param>
        private async void OnSuspendTimerTick(Timer timer)
        {
            Log.Debug($"{GetType()}.{nameof(OnSuspendTimerTick)}");

            // Client presence is read once, at the start of the tick, and used for the decisions
            // below.
            var hasAnyClients = _clients.Any();
            Log.Debug($"HasAnyClients: {hasAnyClients}, IsTimeOutEnabled: {CanBeSuspended})");

            // Suspend the user because they haven't been active
            try
            {
                // Three outcomes. If the user cannot be suspended, nothing happens. If no clients
                // are registered, the controller is asked for a timeout logout. Otherwise the user
                // is marked suspended, clients are told, and the controller is asked for the
                // resume dialog.
                if (!CanBeSuspended)
                {
                    return;
                }

                if (!hasAnyClients)
                {
                    Log.Debug($"Requesting timeout logout for {_userIdentityName};{_userId}.");
                    await RequestAuthActionAsync(ControlHandle.SessionTimeOutAutoLogOut);
                    return;
                }

                Log.Debug($"Suspending user {_userIdentityName};{_userId}.");
                // SessionAutoLogOutTimeOut sets _isSuspended to true in UpdateCurrentUserState, so
                // CanBeSuspended is false on later ticks until the state changes again.
                await
                    HandleUserStateChangedAsync(
                        _userIdentityName,
                        _userId,
                        SessionChangedState.SessionAutoLogOutTimeOut);
                await RequestAuthActionAsync(ControlHandle.RequestResumeUserSessionOnTimeOut);
            }
            catch (Exception e)
            {
                // This method is async void, so exceptions are caught and logged here.
                Log.Error("", e);
            }
        }
        #endregion

        #region Handler functions and private/internal methods
        private async Task HandleUserStateChangedAsync(
            string userIdentityName,
            string userId,
            SessionChangedState state)
        {
            Log.Debug($"{GetType()}.HandleUserStateChanged");
            Log.Debug($"Current State: {_userIdentityName};{_userId};{_isSuspended}.");
            Log.Debug($"New State: {userIdentityName};{userId};{state}.");

            // State is stored before clients are notified, so Register calls made meanwhile return
            // the new state.
            UpdateCurrentUserState(userIdentityName, userId, state);

            Log.Debug("HandleUserStateChanged.Sending the state to clients...");
            await SendUpdatedUserStateToClients(userIdentityName, userId, state);
        }

        private async Task SendUpdatedUserStateToClients(
                string userName,
                string userId,
                SessionChangedState state)
        {
            Log.Debug(
                $"IdentityHandle.SendUpdatedUserStateToClients(userName: {userName}, state: {state})");

            // Relay the state to the clients' callbacks
            await
                Task.WhenAll(
                    _clients.Select(kvp => NotifyCallbackAsync(
                        kvp,
                        callback => callback.UserStateChanged(userName, userId, state),
                        nameof(IAuthenticationServiceCallback.UserStateChanged))));
        }

        private async Task NotifyCallbackAsync(
            KeyValuePair<IAuthenticationServiceCallback, DelayOperationEngine> clientEntry,
            Action<IAuthenticationServiceCallback> clientAction,
            string operationName)
        {
            Log.Debug("IdentityHandle." + operationName + " - enqueue");

            // The client call runs as a task so one slow client does not hold up the others under
            // Task.WhenAll. Restarting the engine first counts each notification as client
            // activity.
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    Log.Debug("IdentityHandle." + operationName + " - start");
                    clientEntry.Value.Restart();
                    clientAction(clientEntry.Key);
                    Log.Debug("IdentityHandle." + operationName + " - complete");
                }
                catch (Exception ex)
                {
                    Log.Error("IdentityHandle." + operationName + " - failed");
                    Log.Error("The client could not be reached, and its callback will be removed.", ex);
                    // Blocks this task until removal finishes. The removal can itself log the user
                    // out when the last client is gone.
                    Unregister(clientEntry.Key).Wait();
                }
            });
        }

        /// <summary>
        /// Update the current user identity state for subsequent registrations.
        /// </summary>
        /// <param name="userIdentityName">The username of the currently identified user</param>
        /// <param name="userId">The user ID of the currently identified user</param>
        /// <param name="state">The state of the currently identified user</param>
        private void UpdateCurrentUserState(string userIdentityName, string userId, SessionChangedState state)
        {
            Log.Debug($"{GetType()}.{nameof(UpdateCurrentUserState)}.");
            Log.Debug($"Current State: {_userIdentityName};{_userId};{_isSuspended}");

            // Name and id are kept only when state.IsAuthenticatedState() is true, and are cleared
            // otherwise. _isSuspended is true only for SessionAutoLogOutTimeOut; every other state
            // clears it.
            var isAuthenticated = state.IsAuthenticatedState();
            _userIdentityName = isAuthenticated ? userIdentityName : default(string);
            _userId = isAuthenticated ? userId : default(string);
            _isSuspended = state == SessionChangedState.SessionAutoLogOutTimeOut;

            Log.Debug($"New State: {_userIdentityName};{_userId};{_isSuspended}.");
        }

        /// <summary>
        /// Log out the current user and ask the controller to log out, whatever the suspend state
        /// </summary>
        private async Task ForceLogOut()
        {
            // Local state is cleared before the controller is asked, so IsLoggedIn is already
            // false while the request is in flight.
            LogOutOnlyRegardlessOfSuspendState();

            await RequestAuthActionAsync(ControlHandle.LogOutSession);
        }

        /// <summary>
        /// Request an implicit log out, which ignores the suspend/timeout state
        /// </summary>
        private void LogOutOnlyRegardlessOfSuspendState()
        {
            // Passes the current name and id; whether they are kept depends on
            // IsAuthenticatedState for LoggedOutFromSession, and the suspended flag is cleared.
            UpdateCurrentUserState(_userIdentityName, _userId, SessionChangedState.LoggedOutFromSession);
        }

        /// <summary>
        /// Request the parent controller perform a control action as a result of client action.
        /// </summary>
        private async Task RequestAuthActionAsync(ControlHandle request)
        {
            var source = new TaskCompletionSource<string>();

            // RequestAuthAction blocks on the connection and lock gates, so it runs on a pool
            // thread and the caller awaits its completion.
            _ = ThreadPool.QueueUserWorkItem(
                                state =>
                                {
                                    RequestAuthAction((ControlHandle)state);
                                    source.SetResult(null);
                                },
                                request);

            _ = await source.Task;
        }

        private void RequestAuthAction(ControlHandle request)
        {
            Log.Debug($"IdentityHandle.RequestAuthAction({request})");

            // Makes sure a controller is running, then blocks with no timeout until it registers.
            CheckOrLaunchAuthenticationController();
            _ = _controllerIsConnected.WaitOne();

            // Only credential prompts, meaning login and resume, wait for the session to be
            // unlocked. Other requests, such as logout, go through while it is locked.
            if (request == ControlHandle.RequestLogInUserSession ||
                request == ControlHandle.RequestResumeUserSessionOnTimeOut)
            {
                _ = _isReadyReceiveRequest.WaitOne();
            }

            try
            {
                // A call failure is only logged; the callback stays stored until the controller is
                // removed or replaced.
                _controlCallback.ControlRequested(request);
                Log.Debug(
                                    $"IdentityHandle.ControlRequested({request}) - done");
            }
            catch (Exception ex)
            {
                Log.Error("The client could not be reached, and its callback will be removed.", ex);
            }
        }

        private async Task RequestDialogToFrontAsync()
        {
            var source = new TaskCompletionSource<string>();

            // Waits for the controller on a pool thread but, unlike login requests, does not wait
            // for the session to be unlocked.
            _ = ThreadPool.QueueUserWorkItem(
                                state =>
                                {
                                    Log.Debug("IdentityHandle.RequestDialogToFrontAsync()");
                                    CheckOrLaunchAuthenticationController();
                                    _controllerIsConnected.WaitOne();

                                    try
                                    {
                                        _controlCallback.DialogToFrontRequested();
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error("The control could not be reached.", ex);
                                    }

                                    source.SetResult(null);
                                });

            _ = await source.Task;
        }

        /// <summary>
        /// Show a message to the user through the authentication controller
        /// </summary>
        private async Task<string> SendMessageAsync(string message)
        {
            // The result is always null; the task only reports that the message was sent or that
            // the failure was logged.
            var source = new TaskCompletionSource<string>();

            _ = ThreadPool.QueueUserWorkItem(
                                state =>
                                {
                                    SendMessage((string)state);
                                    source.SetResult(null);
                                },
                                message);

            return await source.Task;
        }

        private void SendMessage(string message)
        {
            CheckOrLaunchAuthenticationController();
            _ = _controllerIsConnected.WaitOne();

            try
            {
                // Waiting inside the try means a message sent while locked is held until unlock.
                _ = _isReadyReceiveRequest.WaitOne();

                _controlCallback.MessageReceived(message);
            }
            catch (Exception e)
            {
                Log.Error("The control could not be reached, and its callback will be removed.", e);
            }
        }

        private void AuthenticateImpl(object arguments)
        {
            // Waits for the controller to connect before calling it.
            CheckOrLaunchAuthenticationController();
            // Without this wait, _controlCallback could be null or belong to a controller that is
            // being replaced.
            _ = _controllerIsConnected.WaitOne();

            // The anonymous object from Authenticate is read by property name at run time.
            dynamic state = arguments;
            try
            {
                _controlCallback.AuthenticationRequested(state.userName, state.password);
            }
            catch (Exception ex)
            {
                Log.Error("The control could not be reached.", ex);
            }
        }
        #endregion

        #region Destruction
        /// <summary>
        /// The finalizer and Dispose share DisposeCore, so cleanup also runs when Dispose was never
        /// called.
        /// </summary>
        ~IdentityHandle() => DisposeCore();

        public void Dispose()
        {
            DisposeCore();
            GC.SuppressFinalize(this);
        }

        private void DisposeCore()
        {
            // The lock and _isDisposed flag make cleanup run once even if Dispose and the
            // finalizer both reach it.
            lock (this)
            {
                if (_isDisposed)
                {
                    return;
                }

                // Detaching first stops a late timer tick from running against a disposed handle.
                _suspendTimer.TimeOut -= OnSuspendTimerTick;
                _suspendTimer.Dispose();

                if (_controllerProcess != null)
                {
                    // Detached before Kill so the controller's exit does not run
                    // RemoveCurrentController during disposal.
                    _controllerProcess.Exited -= OnExited;
                }

                try
                {
                    // A failed kill is logged and disposal continues, so the process handle is
                    // still released.
                    _controllerProcess?.Kill();
                }
                catch (Exception e)
                {
                    Log.Warn("Failed to kill the authentication controller process during disposing IdentityHandle.", e);
                }

                _controllerProcess?.Dispose();

                _isDisposed = true;
            }
        }
        #endregion
    }
}
