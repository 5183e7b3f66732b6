using System;
using System.Collections.Generic;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.XmlAuthentication.SyncServiceClients;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using AppInfo;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Common.Exceptions;
using System.Linq;
using System.Timers;
using System.Windows.Threading;

namespace NormeRex.Security.XmlAuthentication
{
	/// <summary>
	///     Implements the <see cref="IUserManagement" /> for use within all NormeRex desktop applications.
	/// </summary>
	/// <seealso cref="XmlAuthenticationBase" />
	[ServiceBehavior(UseSynchronizationContext = false)]
	public class SimpleXmlAuthentication : XmlAuthenticationBase, IUserManagement, IAuthenticationControlCallback
	{
		// Constants
		private const int MinKeepAliveInterval = 100;
		private const int DefaultKeepAliveInterval = 900;
		private const string NetworkCredentialsPromptPrefix = "Enter your credentials for an account with permissions for ";

		// Instance Scope Variables
		internal ServiceHostHandle ServiceHost;
		// The session mode (WindowsAuthentication's) and the authentication mode (WindowsGroupAuthentication's) the derived
		// modules set; nothing reads them
		protected SessionMode sessionMode;
		protected AuthenticationMode Mode { get; set; }
		private readonly System.Timers.Timer _keepAliveTimer;

		private readonly IWindowsAccounts _windowsAccounts;
		private readonly Dispatcher _dispatcher;

		private bool _disposed;
		private bool _keepAliveFaulted;

		private readonly IConfigurationFilesGateway _configFilesGateway;
		private readonly IAuthenticationDialog _dialog;
		/// <summary>
		/// Every call to the shared service carries this id, and the service keeps one state per
		/// id.
		/// </summary>
		private readonly int _sessionId = Process.GetCurrentProcess().SessionId;
		private bool _isAutologinAllowed;
		private readonly ManualResetEvent _initWaitHandle = new ManualResetEvent(false);
		private readonly PasswordExpirationStatus _passwordExpirationStatus = new PasswordExpirationStatus();
		private AuthenticatedProxy<IAuthenticationControl> _service;
		private UsersGatewayBase _usersGateway;

		protected const string UserLockedMessage =
			"Your account is locked. Please contact your system administrator.";

		protected const string UserDisabledMessage =
			"Your account has been disabled. Please contact your system administrator.";

		protected const string UserNotFoundMessage = "Your account was not found. Please contact your system administrator.";
		protected const string SessionSuspendedMessage = "Due to inactivity, you have been logged out of the application. Please log in again to resume the application.";
		protected const string RequiredChangePasswordFailedMessage = "Required password change canceled, so was logged out.";
		protected const string IncorrectAccountContextMessage =
			"Your user account's context does not satisfy the requirements for using NormeRex Desktop. " +
			"Please contact your system administrator.";

		protected const string IncorrectCredentialsMessage = "The credentials are not correct.";

		public SimpleXmlAuthentication(IDependencyContainer container)
			: base(container)
		{
			_dialog = container.Resolve<IAuthenticationDialog>();
			// An existing registration in the container is kept. A new client routes service
			// callbacks to this instance.
			if (!Container.IsRegistered<IAuthenticationControl>())
			{
				Container.RegisterInstance<IAuthenticationControl>(
					new AuthenticationControlClient(new InstanceContext(this)));
			}
			_configFilesGateway = Container.Resolve<IConfigurationFilesGateway>();
			_windowsAccounts = Container.Resolve<IWindowsAccounts>();
			_keepAliveTimer = new System.Timers.Timer(GetQueryInterval());
			_keepAliveTimer.Elapsed += OnProbeOtherAppStatus;
			// The dispatcher of the constructing thread later receives keep-alive failures and
			// logins requested by the service, so that thread must keep processing its dispatcher
			// queue.
			_dispatcher = Dispatcher.CurrentDispatcher;
		}

		~SimpleXmlAuthentication()
		{
			ReleaseResources();
		}

		public override bool IsSessionSupported => true;

		protected string LoginCommonErrorMessage
		{
			get
			{
				if (IsSessionSupported == false)
				{
					return "User does not have enough privileges for this operation.";
				}

				return "Login attempt was not successful.";
			}
		}

		protected string EmptyCredentialsMessage
		{
			get
			{
				if (IsSessionSupported == false)
				{
					return "Unable to resolve current Windows identity.";
				}

				if (IsSuspended)
				{
					return "Your account session was suspended.";
				}

				return "Login canceled.";
			}
		}

		protected IWindowsAccounts Accounts => _windowsAccounts;

		/// <summary>
		/// Is identity impersonated by the delegated authentication.
		/// </summary>
		/// <value><c>true</c> if this instance is delegated; otherwise, <c>false</c>.</value>
		public override bool IsDelegated => false;


		/// <summary>
		///     Gets the configuring files gateway.
		/// </summary>
		/// <value>The configuring files gateway.</value>
		protected IConfigurationFilesGateway ConfigurationFilesGateway => _configFilesGateway;

		private IAuthenticationDialog Dialog => _dialog;

		/// <summary>
		/// Login and error dialogs are titled Resume while a user is logged in, and Log In
		/// otherwise.
		/// </summary>
		private string AuthDialogTitle => (IsLoggedIn ? "Resume" : "Log In");

		private AuthenticatedProxy<IAuthenticationControl> Service { get => _service; set => _service = value; }

		private IAuthenticationControl Oca => Service?.Client;

		private int GetQueryInterval()
		{
			try
			{
				var maxTime =
					PrimitiveStorage.Machine.MAD.Security.GetInt("ClientKeepAliveInterval", DefaultKeepAliveInterval);
				// The configured interval is raised to at least 100 ms: a value of 50 gives 100. A
				// missing value gives 900, and a read failure also falls back to 900.
				return Math.Max(MinKeepAliveInterval, maxTime);
			}
			catch (Exception)
			{
				return DefaultKeepAliveInterval;
			}
		}

		private async void OnProbeOtherAppStatus(object source, ElapsedEventArgs e)
		{
			if (_keepAliveFaulted)
			{
				return;
			}

			try
			{
				await ProbeOtherInstanceStatusAsync();
			}
			catch (Exception exp)
			{
				// Elapsed can fire on several thread-pool threads. Only the first failing probe
				// logs and rethrows; later failures return quietly.
				if (_keepAliveFaulted)
				{
					return;
				}

				_keepAliveFaulted = true;
				_keepAliveTimer.Stop();
				Log.Error($"{GetType()}.KeepAlive Compromised:", exp);
				// The exception is rethrown on the dispatcher captured in the constructor. This
				// makes a lost keep-alive an unhandled error on that thread, rather than vanishing
				// inside this async void timer handler.
				_dispatcher.Invoke(() => { throw (exp); });
			}
		}

		private async Task ProbeOtherInstanceStatusAsync()
		{
			// The timer is switched off while the ping is awaited, so slow pings do not pile up.
			// It is switched back on only after a successful ping; if the ping throws, it stays
			// off and the handler stops it for good.
			_keepAliveTimer.Enabled = false;
			var pingId = ShortGuid.NewGuid();
			await Service.InvokeVoidAsync(control => control.ControlPing(_sessionId, pingId.ToString()), false,
				"InvokePing");
			_keepAliveTimer.Enabled = true;
		}

		public override bool Init()
		{
			// This is a synchronous wrapper: the caller blocks until registration with the service
			// has finished or failed.
			return InitAsync().GetAwaiter().GetResult();
		}

		private async Task<bool> InitAsync()
		{
			_keepAliveTimer.Stop();

			if (!IsSessionSupported)
			{
				return true;
			}

			// Callbacks such as MessageReceived and control requests wait up to 5 seconds on this
			// handle. It is reset here and set in StartSessionAsync's finally block, so those
			// callbacks are released even when registration fails.
			_initWaitHandle.Reset();
			Service = new AuthenticatedProxy<IAuthenticationControl>(Container, this);

			return await StartSessionAsync().ConfigureAwait(false);
		}

		private async Task<bool> StartSessionAsync()
		{
			try
			{
				// ConfigureAwait(false) lets the rest of the session start run without the
				// caller's synchronization context.
				var state = await InvokeServiceConnectAndRegisterControllerSafeAsync().ConfigureAwait(false);
				Log.Debug($"Controller registered, sync state {state}");
				// A null state means registration threw and the error was logged. The keep-alive
				// timer is then not started and Init reports false.
				if (state == null)
				{
					return false;
				}

				// This instance takes on the user and suspension state the shared service already
				// holds for this Windows session, instead of starting its own.
				SetLoggedInUser(state.UserName, state.UserId);
				IsSuspended = state.IsSuspended;

				_keepAliveTimer.Start();

				Log.Debug("Initialization completed");

				return true;
			}
			finally
			{
				_initWaitHandle.Set();
			}
		}

		private async Task<UserState> InvokeServiceConnectAndRegisterControllerSafeAsync()
		{
			UserState state;
			try
			{
				state = await Service.InvokeAsync<UserState>(RegisterControllerSafe, nameof(RegisterControllerSafe)).ConfigureAwait(false);
			}
			catch (Exception exp)
			{
				Log.Error("Failed to register this controller instance.", exp);
				state = default(UserState);
			}

			return state;
		}

		public override void ApplySecurityOptions(ISecurityOptions securityOptions)
		{
		}

		/// <summary>
		///     Authenticates current user.
		///     Must be called whenever a user must be logged in (by anonymous login (internal) or interactively).
		/// </summary>
		public override Task<bool> LogIn(bool logInAsAnonymous, bool requestOnly = false)
		{
			return LoggingInAsync(logInAsAnonymous);
		}

		private async Task<bool> LoggingInAsync(bool isAnonymousLogin)
		{
			var state = await LoginAsync(isAnonymousLogin);
			var isSuccess = state.State == SessionChangedState.LoggedInToSession || state.State == SessionChangedState.SessionResumed;
			return isSuccess;
		}

		private async Task<UserSessionState> LoginAsync(bool isAnonymousLogin)
		{
			Log.Debug($"{GetType()}.{nameof(LoginAsync)}(IsLoggedIn: {IsLoggedIn}, IsSuspended: {IsSuspended}).");
			RaiseUserResuming();
			if (isAnonymousLogin)
			{
				if (IsLoggedIn)
				{
					// LogOut contains no await, so the session is already cleared, and LoggedOut
					// broadcast, before the autologin below begins.
					_ = LogOut();
				}

				// The default autologin provider returns a StateInvalid result with no
				// credentials. That result counts as canceled, so no error dialog appears.
				return await LoginAsync(GetAutologinCredentialsProvider(), true);
			}

			// When the session is active and not suspended, the current state is broadcast again
			// without prompting for credentials.
			if (IsLoggedIn && !IsSuspended)
			{
				// Do nothing, as the application was monitoring session changes.
				var userSessionState = BuildUserSessionState(SessionChangedState.LoggedInToSession);
				SetUserSessionState(userSessionState);
				return userSessionState;
			}

			return await LoginAsync(new CredentialsProvider(GetUserCredentials));
		}

		private async Task<UserSessionState> LoginAsync(CredentialsProvider credentialsProvider,
			bool isAnonymousLogin = false)
		{
			var result = await credentialsProvider(ValidateUserCredentials);

			{
				// The account context is checked before the policies. Each step passes a
				// non-successful result through unchanged. An exception in either step becomes a
				// StateInvalid result instead of escaping.
				result = HandleRequestWithExceptionsToAuthenticationResult(ValidateAccountContext, result);
				result = HandleRequestWithExceptionsToAuthenticationResult(ValidateUserAccountConstraints, result);
				if (result?.IsSuccess == true)
				{
					// The store is written only after every check has passed.
					SaveChanges();
				}
			}

			LogLoginOutcome(result);
			var userSessionState = BuildNonManagedSession(result, isAnonymousLogin);

			return userSessionState;
		}

		private void LogLoginOutcome(AuthenticationResult result)
		{
			// Both a null result and empty credentials are logged as a cancel by the user.
			if (result?.Credentials is not { IsEmpty: false })
			{
				Log.Info("The logon operation is cancelled by the user.");
				return;
			}

			if (!result.IsSuccess)
			{
				Log.Info("Login failed. " + result.ErrorMessage);
				return;
			}

			Log.Info(AuthDialogTitle + " operation for " + result.Credentials?.GetIdentityName() + " completed successfully.");
		}

		private void LogAuthenticationResult(AuthenticationResult result)
		{
			Log.Trace("StoreAuthenticationResult(" + $"{result?.IsSuccess}|" + result?.ErrorMessage +
					  "|" + result?.Credentials.GetValueOrDefault().GetIdentityName());
		}

		private UserSessionState BuildNonManagedSession(AuthenticationResult result, bool isAnonymousLogin)
		{
			LogAuthenticationResult(result);
			var isSuccess = result?.IsSuccess ?? false;
			var isAuthenticationOperationCanceled = result?.Credentials?.IsEmpty ?? true;
			var identityName = result?.Credentials?.GetIdentityName() ?? String.Empty;
			// While suspended, the session keeps the identity that was already logged in.
			// Otherwise the user id is looked up by name and may be null.
			var userSessionState = new UserSessionState(
				IsSuspended ? LoggedInIdentityName : identityName,
				IsSuspended ? LoggedInUserId : UsersGateway.GetUserByName(identityName)?.UserId,
				GetSessionState(isSuccess, IsSuspended),
				result != null ? result.ErrorMessage : String.Empty);
			// The error dialog appears only for a real failed attempt, never for a cancel or an
			// autologin.
			if (!isSuccess && !isAuthenticationOperationCanceled && !isAnonymousLogin)
			{
				Dialog.DisplayError(userSessionState.ErrorMessage, AuthDialogTitle);
			}

			SetUserSessionState(userSessionState);

			return userSessionState;
		}

		/// <summary>
		/// Success while suspended gives Resumed; success otherwise gives LoggedIn. Failure while
		/// suspended gives LoggedOut, so a failed resume ends the session. Failure otherwise gives
		/// NotLoggedIn.
		/// </summary>
		private static SessionChangedState GetSessionState(bool isSuccess, bool isSuspended)
		{
			return isSuccess
				? isSuspended
					? SessionChangedState.SessionResumed
					: SessionChangedState.LoggedInToSession
				: isSuspended
					? SessionChangedState.SessionUnauthenticated
					: SessionChangedState.LogInFailed;
		}

		private AuthenticationResult ValidateUserAccountConstraints(AuthenticationResult result)
		{
			if (result?.IsSuccess != true)
			{
				return result;
			}

			var identityName = result.Credentials.HasValue ? result.Credentials.Value.GetIdentityName() : String.Empty;
			var user = UsersGateway.GetUserByName(identityName);

			// A failed policy check turns the result into null. BuildNonManagedSession then treats
			// it as both unsuccessful and canceled, so no error dialog is shown here.
			if (!ValidatePolicies(identityName, user.UserId))
			{
				return null;
			}

			return result;
		}

		private AuthenticationResult ValidateAccountContext(AuthenticationResult result)
		{
			if (result?.IsSuccess != true)
			{
				return result;
			}

			var credentials = result.Credentials.GetValueOrDefault();
			if (!ValidateCredentialsConstraints(credentials))
			{
				return AuthenticationResult.InputInvalid(result.Credentials, IncorrectAccountContextMessage);
			}

			if (IsSuspended)
			{
				// While suspended, only the identity that was logged in can resume the session.
				if (!UserComparer.AreIdentityNameEqual(LoggedInIdentityName, credentials.GetIdentityName()))
				{
					return AuthenticationResult.StateInvalid(result.Credentials, IncorrectCredentialsMessage);
				}
			}

			return result;
		}

		private bool ValidateCredentialsConstraints(UserCredentials credentials)
		{
			// The anonymous account can be logged in only internally by the app process.
			if (IsAutologinAllowed && Str.Cmpi(AnonymousUserName, credentials.UserName))
				return true;

			if (UsersGateway.IsSysAdmin(credentials.GetIdentityName()))
				return true;

			return credentials.IsLocal
				? IsLocalUserManagement
				: IsDomainUserManagement && Str.Cmpi(credentials.Domain, UserDomainName);
		}


		private AuthenticationResult HandleRequestWithExceptionsToAuthenticationResult(Func<AuthenticationResult, AuthenticationResult> func,
			AuthenticationResult result)
		{
			try
			{
				return func(result);
			}
			catch (Exception exp)
			{
				Log.Error("Process credentials exception.", exp);
				// The credentials are kept, so the caller still logs and shows an error for a real
				// attempt.
				return AuthenticationResult.StateInvalid(result?.Credentials,
					"Internal authentication problem occurred.");
			}
		}

		public override bool IsPasswordExpired(string identityName)
		{
			return PasswordExpirationStatus[identityName];
		}

		/// <summary>
		///     Gets a value indicating whether the authentication mechanism supports password validation.
		/// </summary>
		/// <remarks>
		///     If the authentication mechanism does not support password validation,
		///     then implementers of <see cref="IUserManagement" /> do not have to
		///     implement password verification upon attempting to log into the current application
		/// </remarks>
		/// <value>
		///     <c>true</c> if the authentication mechanism supports password validation; otherwise, <c>false</c>.
		/// </value>
		public virtual bool PasswordValidation => true;

		/// <summary>
		///     Gets a value indicating whether the authentication mechanism requires explicit username and password.
		/// </summary>
		/// <value>
		///     <c>true</c> if the authentication mechanism requires explicit username and password; otherwise, <c>false</c>.
		/// </value>
		public virtual bool ExplicitAuthentication => true;

		public virtual bool CanCreateUsers => true;

		/// <summary>
		///     Gets the console access level.
		/// </summary>
		/// <value>The console access level of security.</value>
		public virtual SecurityLevels ConsoleAccess => SecurityLevels.SecurityAdministrator;

		/// <summary>
		///     Gets a value indicating whether this instance is local user management.
		/// </summary>
		/// <value><c>true</c> if this instance is local user management; otherwise, <c>false</c>.</value>
		protected bool IsLocalUserManagement => UsersGateway.IsLocalUserManagement;

		/// <summary>
		///     Gets a value indicating whether this instance is domain user management.
		/// </summary>
		/// <value><c>true</c> if this instance is domain user management; otherwise, <c>false</c>.</value>
		protected bool IsDomainUserManagement => UsersGateway.IsDomainUserManagement;

		/// <summary>
		///     Gets the name of the user domain.
		/// </summary>
		/// <value>The name of the user domain.</value>
		public string UserDomainName => UsersGateway.UserDomainName;

		/// <summary>
		/// Gets or sets a value indicating that use of autologin account is allowed, but only if configured.
		/// </summary>
		/// <value><c>true</c> if this instance is autologin allowed; otherwise, <c>false</c>.</value>
		private bool IsAutologinAllowed { get => _isAutologinAllowed; set => _isAutologinAllowed = value; }

		/// <summary>
		///     Gets the name of the anonymous user.
		/// </summary>
		/// <value>The name of the anonymous user.</value>
		public string AnonymousUserName
		{
			get
			{
				if (IsAutologinAllowed == false)
				{
					return null;
				}

				return "MAD Autologin";
			}
		}

		protected PasswordExpirationStatus PasswordExpirationStatus => _passwordExpirationStatus;

		/// <summary>
		///     Gets the users gateway.
		/// </summary>
		/// <value>The users gateway.</value>
		protected UsersGatewayBase UsersGateway { get => _usersGateway; private set => _usersGateway = value; }

		/// <summary>
		///     Initializes the source of users.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <exception cref="System.NullReferenceException">
		///     Initialization with preset users fails; presetUsers parameter is
		///     null.
		/// </exception>
		public virtual void Init(UserManagementSettings settings)
		{
			UsersGateway = CreateGateway();
			Log.Debug($"{GetType()}.{nameof(Init)}({settings})");
			// The flag is set on both the gateway and this instance. AnonymousUserName returns
			// null unless it is true.
			UsersGateway.IsAutologinAllowed = IsAutologinAllowed = settings.IsAutologinAllowed;
			// The gateway must be initialised from the users file before LoadUserData calls Build
			// on it.
			ReadConfig();
			if (settings.FetchData)
			{
				LoadUserData();
			}
		}

		/// <summary>
		///     Creates the gateway.
		/// </summary>
		/// <returns>Returns gateway of users data.</returns>
		protected virtual UsersGatewayBase CreateGateway()
		{
			return Container.Resolve<XmlUsersGateway>();
		}

		public void ReloadData(bool authenticate = false, Action<DataLoadSummary> onReloaded = null)
		{
			Log.Debug($"{nameof(ReloadData)}(authenticate: {authenticate})");
			if (authenticate)
			{
				// ReloadData returns before the reload happens; the data is loaded and onReloaded
				// called only after the network credentials dialog completes. A cancel reports a
				// summary that is neither successful nor limited.
				DisplayAuthenticationDialogUntilUserCredentialsValidationSucceed((credentials, isOperationCanceled) =>
				{
					if (isOperationCanceled)
					{
						onReloaded?.Invoke(new DataLoadSummary(success: false, hasLimitedAccess: false));
						return;
					}

					var status = LoadUserData(credentials);
					onReloaded?.Invoke(status);
					return;
				});
				return;
			}

			{
				var status = LoadUserData(null);
				onReloaded?.Invoke(status);
				return;
			}
		}

		private void DisplayAuthenticationDialogUntilUserCredentialsValidationSucceed(Action<UserCredentials?, bool /*IsOperationCanceled*/> onSucceedAction)
		{
			void OnAuthenticationCompleted(object _, AuthenticationResult result)
			{
				// The handler unsubscribes itself first, so each dialog completes it exactly once.
				Dialog.AuthenticationCompleted -= OnAuthenticationCompleted;
				// Any result other than success, including null, counts as a cancel.
				var operationCanceled = result?.IsSuccess != true;
				if (operationCanceled)
				{
					LogOperationCanceled(result);
				}
				onSucceedAction?.Invoke(result?.Credentials.GetValueOrDefault(), operationCanceled);

				return;
			}

			Dialog.AuthenticationCompleted += OnAuthenticationCompleted;
			var config = AuthenticationDialogConfig.Login(UserDomainName, NetworkCredentialsPromptPrefix + UserDomainName + ".", "Enter network credentials");
			Dialog.DisplayAuthenticationDialog(ValidateAnyCredentials, config);
			return;
		}

		private void LogOperationCanceled(AuthenticationResult result)
		{
			Log.Info(
				$"Failed to authenticate as '{result?.Credentials}': {result?.ErrorMessage}");

			Dialog.DisplayError(($"Failed to authenticate {result?.Credentials}. {"Some user information might be inaccessible due to absent permissions."}"));

			return;
		}

		/// <summary>
		///     Validates any credentials.
		/// </summary>
		/// <param name="credentials">The credentials.</param>
		/// <returns>
		///     <see cref="AuthenticationResult" /> instance.
		/// </returns>
		private AuthenticationResult ValidateAnyCredentials(UserCredentials? credentials)
		{
			Log.Debug($"ValidateAnyCredentials({credentials?.GetIdentityName()}).");
			// Any Windows account that validates is accepted here, even one that is not in the
			// user store.
			if (credentials is not { IsEmpty: false })
			{
				return AuthenticationResult.InputInvalid(credentials, EmptyCredentialsMessage);
			}

			if (_windowsAccounts.ValidateCredentials(credentials.Value))
			{
				return AuthenticationResult.Success(credentials);
			}


			return AuthenticationResult.InputInvalid(credentials, LoginCommonErrorMessage);
		}


		private DataLoadSummary LoadUserData(UserCredentials? credentials = default)
		{
			Log.Debug("LoadUserData started.");
			Log.Debug($"Credentials: `{credentials?.GetIdentityName()}`.");
			var buildResult = UsersGateway.Build(credentials);
			if (buildResult.IsSuccess)
			{
				// The store is written back only when a successful build changed the data.
				if (buildResult.IsChanged)
				{
					SaveChanges();
				}
			}

			Log.Trace("LoadUserData completed.");

			return new DataLoadSummary(buildResult.IsSuccess, buildResult.IsLimited);
		}

		/// <summary>
		///     Read configuration from the file.
		/// </summary>
		public void ReadConfig()
		{
			var users = ConfigurationFilesGateway.ReadUsersConfiguration();
			Log.Trace($"ReadConfig:\r\n{users?.Stringify()}");
			// A missing or unreadable users file stops processing with a message meant for the
			// user.
			if (users == null)
			{
				var exception = new ApplicationUserMessageException(
					"The security configuration is corrupted or inaccessible. Please contact your system administrator or support@vendor.example.");
				throw exception;
			}

			UsersGateway.Init(users);
		}

		public virtual void SetUserLoginSummary(string userId, string lastLoginAttempt)
		{
			var userSettings = GetUserSettings(userId);
			// Login attempts of admin-level users are not recorded.
			if (userSettings is { Level: UserLevel.SystemAdministrator })
				return;

			var user = UsersGateway.GetUserById(userId);
			if (user == null)
			{
				Log.Info($"User with id '{userId}' does not exist.");
				return;
			}

			user.LastLoginAttempt = lastLoginAttempt;
			SaveChanges();
		}

		/// <summary>
		///     Returns user settings for all users.
		/// </summary>
		/// <returns>IEnumerable of <see cref="IUserSettings" /> instances.</returns>
		public IEnumerable<IUserSettings> GetUsers()
		{
			if (UsersGateway.Config?.User == null)
				throw new ObjectNotInitialisedException();

			return UsersGateway.Config.User.Select(UserBuilder.CreatePublicSettings);
		}

		/// <summary>
		///     Get user settings.
		/// </summary>
		/// <param name="userId">User id.</param>
		/// <returns>User settings or null.</returns>
		public virtual IUserSettings GetUserSettings(string userId)
		{
			Log.Debug($"{GetType().Name}.{nameof(GetUserSettings)}({userId})");
			var item = UsersGateway.GetUserById(userId);
			if (item == null)
				return null;

			return UserBuilder.CreatePublicSettings(item);
		}

		/// <summary>
		///     Adds new user with specified settings.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public void AddUser(IUserSettings settings)
		{
			Log.Debug($"{GetType().Name}.{nameof(AddUser)}({settings.UserId};{settings.UserName})");
			var user = UsersGateway.AddUser(settings);
			SaveChanges();
		}

		/// <summary>
		///     Renames the user.
		/// </summary>
		/// <param name="oldName">The old name.</param>
		/// <param name="settings">The settings.</param>
		/// <exception cref="System.InvalidOperationException"></exception>
		public void RenameUser(string oldName, IUserSettings settings)
		{
			var user = UsersGateway.GetUserByName(oldName);
			if (user == null)
				throw new InvalidOperationException($"User with a name '{oldName}' does not exist.");

			// The renamed record is not written here; it reaches the file on the next call that
			// saves.
			user.UserName = settings.UserName;
			user.UserId = settings.UserId; // unsafety of IDs is a design flow, not an effect of refactoring.
		}

		/// <summary>
		///     Updates user with the new settings.
		/// </summary>
		/// <param name="userId">User id.</param>
		/// <param name="settings">The settings.</param>
		public void UpdateUser(string userId, IUserSettings settings)
		{
			UserBuilder.ApplySettings(UsersGateway.GetUserByIdOrThrow(userId), settings);
			SaveChanges();
		}

		/// <summary>
		///     Sets the user password.
		/// </summary>
		/// <remarks>
		///     If the old password is specified and is NOT correct, an exception is thrown.
		///     If the old password is null or empty, no check will be performed against the old password.
		/// </remarks>
		/// <param name="userId">The user identifier.</param>
		/// <param name="oldPassword">The old password.</param>
		/// <param name="newPassword">The new password.</param>
		public virtual void SetUserPassword(string userId, string oldPassword, string newPassword)
		{
			// Password cannot be updated from outside of Windows Accounts management system.
		}

		/// <summary>
		///     Enables/Disables a user.
		/// </summary>
		/// <remarks>
		///     Only an administrator can call this method.
		/// </remarks>
		/// <param name="userId">The user's id.</param>
		/// <param name="state">The state.</param>
		public void SetUserEnabledState(string userId, bool state)
		{
			UsersGateway.GetUserByIdOrThrow(userId).Enabled = state;
			SaveChanges();
		}

		/// <summary>
		///     Locks/Unlocks a user.
		/// </summary>
		/// <remarks>
		///     Only an administrator can call this method.
		/// </remarks>
		/// <param name="userId">The user's id.</param>
		/// <param name="state">The state.</param>
		public virtual void SetUserLockedState(string userId, bool state)
		{
			UsersGateway.GetUserByIdOrThrow(userId).Locked = state;
			SaveChanges();
		}

		/// <summary>
		///     Validates the user's parameters.
		/// </summary>
		/// <param name="user">The user's settings.</param>
		/// <returns>Null, if validation is succesfull; otherwise error message.</returns>
		public virtual string ValidateUser(IUserSettings user)
		{
			return null;
		}

		
		public ISecurityIdentity FindSystemIdentity(string identityName)
		{
			return UsersGateway.FindIdentity(identityName);
		}

		private void SaveChanges()
		{
			Log.Trace($"SaveChanges:\r\n{UsersGateway.Config?.Stringify()}");
			ConfigurationFilesGateway.WriteUsersConfiguration(UsersGateway.Config);
		}

		private UserState RegisterControllerSafe(IAuthenticationControl ctl)
		{
			return ctl.RegisterController(_sessionId);
		}

		private void UnregisterControllerSafe(IAuthenticationControl ctl)
		{
			ctl?.ControlReset(_sessionId);
			return;
		}

		void IAuthenticationControlCallback.ControlRequested(ControlHandle handle)
		{
			// The work is queued on the thread pool so the service callback returns at once,
			// without waiting for initialisation or for the login dialog.
			ThreadPool.QueueUserWorkItem(ControlRequestedInvoker, handle);
		}

		void IAuthenticationControlCallback.AuthenticationRequested(string userName, string password)
		{
			// The outcome always goes back to the service, including false when no user is logged
			// in or the name differs.
			var isAuthenticated = Authenticate(userName, password);
			Service.InvokeVoid(control => control?.HandleUserAuthenticated(_sessionId, isAuthenticated), false,
				nameof(IAuthenticationControlCallback.AuthenticationRequested));
		}

		void IAuthenticationControlCallback.MessageReceived(string message)
		{
			// Messages that arrive while initialisation is still pending after 5 seconds are
			// dropped.
			if (_initWaitHandle.WaitOne(TimeSpan.FromSeconds(5)) == false)
			{
				return;
			}

			Dialog.DisplayError(message, AuthDialogTitle);
		}

		void IAuthenticationControlCallback.DialogToFrontRequested()
		{
			// The dialog is handled on a separate task so the service callback does not wait for
			// it.
			var bringToFrontTask = Task.Factory.StartNew(BringDialogToFront);
		}

		private void BringDialogToFront()
		{
			Log.Trace($"{GetType()}.{nameof(IAuthenticationControlCallback.DialogToFrontRequested)}");
			Log.Debug($"Is dialog currently visible: {Dialog.IsDialogDisplayed}");
			if (Dialog.IsDialogDisplayed)
			{
				Dialog.ShowCurrentAuthenticationDialog();
				return;
			}

			Log.Error("The Authentication dialog was not displayed for some reason.");
			Dialog.DisplayError("The authentication dialog might not be displayed. If you cannot log in, please close and restart all NormeRex applications.");
		}

		private void ControlRequestedImpl(ControlHandle handle)
		{
			Log.Trace($"{GetType()}.{nameof(IAuthenticationControlCallback.ControlRequested)}(_sessionId: {_sessionId}; Handle: {handle})");

			if (_initWaitHandle.WaitOne(TimeSpan.FromSeconds(5)) == false)
			{
				Log.Debug($"Timed out control request for sID: {_sessionId}; Handle: {handle}");
				return;
			}

			// The users file is read again so that enabled, locked or other changes made elsewhere
			// apply before the request is handled.
			ReadConfig();

			// Handle interactive control requests immediately.
			// These messages are responded through desktop GUI.
			if (handle == ControlHandle.LogOutSession)
			{
				_ = LogOut();
				return;
			}

			if (handle == ControlHandle.SessionTimeOutAutoLogOut)
			{
				SetUserSessionState(BuildUserSessionState(SessionChangedState.ReAuthentication));
				return;
			}

			if (handle == ControlHandle.RequestResumeUserSessionOnTimeOut)
			{
				// Revoke marks the session suspended. The login below therefore shows the resume
				// dialog and accepts only the identity that was logged in.
				IsSuspended = true;
			}

			// Only Resume passes true, which LogIn handles as an autologin. Every other handle
			// that reaches this point, including Revoke, opens the interactive dialog.
			var dod21CompatibleAlias = handle == ControlHandle.LogInAnonymousSession;
			Log.Trace($"{GetType()}.{nameof(ControlRequestedImpl)} -> {nameof(LoginAsync)}({dod21CompatibleAlias})");
			var refLockAsync =
				_dispatcher.BeginInvoke(new Func<Task<bool>>(() => LogIn(dod21CompatibleAlias, false)));
		}

		private void ControlRequestedInvoker(object queueStateObj)
		{
			var control = (ControlHandle)queueStateObj;
			ControlRequestedImpl(control);
		}

		private void SetUserSessionState(UserSessionState userSessionState)
		{
			Log.Debug($"{GetType()}.{nameof(SetUserSessionState)}({userSessionState})");
			Log.Trace($"Current: {LoggedInIdentityName};{LoggedInUserId};{IsSuspended}");
			// States not listed leave the logged-in fields unchanged, and Suspended keeps the
			// current identity. The event and the service notification below are sent in every
			// case.
			switch (userSessionState.State)
			{
				case SessionChangedState.LogInFailed:
				case SessionChangedState.SessionUnauthenticated:
				case SessionChangedState.ReAuthentication:
					ClearLoggedInUser();
					IsSuspended = false;
					break;
				case SessionChangedState.LoggedInToSession:
				case SessionChangedState.SessionResumed:
					SetLoggedInUser(userSessionState.IdentityName, userSessionState.UserId);
					IsSuspended = false;
					break;
				case SessionChangedState.SessionSuspended:
					IsSuspended = true;
					break;
			}

			var args = new UserStateChangedEventArgs(userSessionState);
			RaiseUserStateChanged(args);
			// The service is told only after the local state has changed, so both hold the same
			// identity and state.
			NotifyServerOnStateChanged(userSessionState.IdentityName, userSessionState.UserId, userSessionState.State);
		}

		private void NotifyServerOnStateChanged(string identityName, string userId, SessionChangedState state)
		{
			Log.Trace($"{nameof(NotifyServerOnStateChanged)}->Service({identityName};{userId};{state})");
			Log.Trace($"{nameof(IsSessionSupported)}: {IsSessionSupported}");
			if (!IsSessionSupported)
			{
				return;
			}

			Service?.InvokeVoid(control => control?.HandleSessionChangedState(_sessionId, identityName, userId, state), false,
				nameof(NotifyServerOnStateChanged));
		}


		private void RaiseUserResuming()
		{
			if (IsSessionSupported == false)
				return;

			if (IsSuspended == false || IsLoggedIn == false)
				return;

			var eventArgs =
				new UserStateChangedEventArgs(BuildUserSessionState(SessionChangedState.SessionSuspended));
			RaiseUserStateChanged(eventArgs);
		}

		private UserSessionState BuildUserSessionState(SessionChangedState state)
		{
			return new UserSessionState(LoggedInIdentityName, LoggedInUserId, state, String.Empty);
		}

		/// <summary>
		///     Server ping request.
		/// </summary>
		public void Ping()
		{
		}

		public override void Dispose()
		{
			ReleaseResources();
			GC.SuppressFinalize(this);
		}

		private void ReleaseResources()
		{
			// The lock and the _disposed flag make the release run once, whether it comes from
			// Dispose or from the finalizer.
			lock (this)
			{
				if (_disposed)
				{
					return;
				}

				// The channel state is read before anything is released. A channel that is
				// closing, closed or faulted is not disposed again, because disposing a faulted
				// WCF channel throws.
				var state = (Oca as ICommunicationObject)?.State;
				Log.Debug($"ReleaseUnmanagedResources (state: {state})");
				try
				{
					if (_keepAliveTimer != null)
					{
						_keepAliveTimer.Elapsed -= OnProbeOtherAppStatus;
						_keepAliveTimer.Dispose();
					}

					if (state != CommunicationState.Closing && state != CommunicationState.Closed &&
						state != CommunicationState.Faulted)
					{
						((IDisposable)Oca)?.Dispose();
					}
				}
				catch (Exception exp)
				{
					Log.Error($"Failure during {GetType()} destruction routine.", exp);
				}

				// This is set even when releasing threw, so a second call does not try again.
				_disposed = true;
			}
		}

		/// <summary>
		///     Implements control routine.
		/// </summary>
		public override bool ValidateState()
		{
			Log.Trace($"{GetType()}.{nameof(ValidateState)}");
			try
			{
				if (_disposed)
					throw new ObjectDisposedException(nameof(DelegatedAuthentication));

				// Both the service proxy and the timer must exist, so Init must have run first.
				if (Oca == null || _keepAliveTimer == null)
					throw new ObjectNotInitialisedException();

				if ((Oca as ICommunicationObject)?.State == CommunicationState.Faulted)
					throw new AuthenticationServiceCallException($"Authentication service is unavailable for {_sessionId}.");

				Log.Trace($"{GetType()}.{nameof(ValidateState)} - PASS");

				return true;
			}
			catch (Exception exp)
			{
				Log.Trace($"{GetType()}.ValidateState: The object state is not valid.", exp);
				return false;
			}
		}

		/// <summary>
		///     Authenticates a user. If the authentication mechanism does not support password
		///     authentication, the password is ignored.
		/// </summary>
		/// <param name="userName">Name of the user.</param>
		/// <param name="password">The password.</param>
		/// <returns>True, if the user is authenticated successfully; otherwise false.</returns>
		public override bool Authenticate(string userName, string password)
		{
			// This only confirms the password of the user who is logged in; any other name returns
			// false.
			if (IsLoggedIn == false)
			{
				return false;
			}

			Log.Debug("Authenticate(" + userName + ", pwd)");
			var identity = new UserIdentity(userName, UserDomainName);
			var impersonator = new UserIdentity(LoggedInIdentityName, UserDomainName);
			Log.Debug("LoggedIn: " + impersonator.Domain + "\\" + impersonator.UserName);
			Log.Debug("Authenticating: " + identity.Domain + "\\" + identity.UserName);
			if (!impersonator.Equals(identity))
			{
				return false;
			}

			return AuthenticateUser(identity, password);
		}

		/// <summary>
		///     Authenticates the user with the specified identity and password.
		/// </summary>
		/// <param name="identity">The user identity.</param>
		/// <param name="password">The password.</param>
		/// <returns>True, if authentication is successful; otherwise false.</returns>
		protected virtual bool AuthenticateUser(UserIdentity identity, string password)
		{
			Log.Debug($"AuthenticateUser({identity.UserName}, pwd, {identity.Domain})");
			var result = ValidateUserCredentials(new UserCredentials(identity.IdentityName, password,
				identity.DefaultDomain)); // Empty domain is interpreted as "local machine".
			Log.Debug($"{nameof(ValidateUserCredentials)} returned {result.IsSuccess} ({result.ErrorMessage})");
			return result.IsSuccess;
		}

		protected virtual Task<AuthenticationResult> GetUserCredentials(AuthenticationValidator validator)
		{
			return GetUserCredentials(validator, false);
		}

		protected Task<AuthenticationResult> GetUserCredentials(AuthenticationValidator validator, bool forceAuth)
		{
			var completedSource = new TaskCompletionSource<AuthenticationResult>();

			void OnAuthenticationCompleted(object _, AuthenticationResult authenticationResult)
			{
				Dialog.AuthenticationCompleted -= OnAuthenticationCompleted;
				Log.Debug("SimpleXmlAuthentication.GetUserCredentials.OnAuthenticationCompleted");
				Log.Debug($"<-{authenticationResult?.IsSuccess} ({authenticationResult?.Credentials})");
				completedSource.SetResult(authenticationResult);
			}

			// The handler is subscribed before the dialog is shown so that its completion cannot
			// be missed. The returned task completes only when the dialog reports.
			Dialog.AuthenticationCompleted += OnAuthenticationCompleted;

			var args = new AuthenticationRequest(LoggedInIdentityName, UserDomainName, validator);
			var result =
				Task.Factory.StartNew(obj =>
				{
					var request = (AuthenticationRequest)obj;
					// A login dialog is shown when nobody is logged in or when forced. Otherwise a
					// resume dialog opens with the current identity filled in.
					var shouldDisplayLogin = IsLoggedIn == false || forceAuth;
					Log.Debug($"{GetType()}.{nameof(GetUserCredentials)}.DisplayAuthDialog");
					Log.Debug($"shouldDisplayLogin: {shouldDisplayLogin}");

					var dialogConfig = shouldDisplayLogin
						? AuthenticationDialogConfig.Login(request.DefaultDomain, null, String.Empty)
						: AuthenticationDialogConfig.Resume(request.Identity, request.DefaultDomain, SessionSuspendedMessage);

					Dialog.DisplayAuthenticationDialog(request.Validator, dialogConfig);
				}, args);

			return completedSource.Task;
		}

		protected virtual CredentialsProvider GetAutologinCredentialsProvider()
		{
			return new CredentialsProvider(_ => Task.FromResult(AuthenticationResult.StateInvalid(default(UserCredentials?), "Autologin account is not supported.")));
		}

		/// <summary>
		///     Logs out current user.
		/// </summary>
		public override async Task<bool> LogOut()
		{
			Log.Debug($"{GetType()}.{nameof(LogOut)}");
			// Logging out with no user logged in still clears the state and broadcasts LoggedOut.
			if (IsLoggedIn == false)
			{
				Log.Warn("Duplicate LogOut call, the flow might be unstable.");
			}
			SetUserSessionState(BuildUserSessionState(SessionChangedState.SessionUnauthenticated));
			return true;
		}

		public override void ResetLogOutTimeOutTimer()
		{
			if (!IsSessionSupported)
				return;

			// This sends ControlReset for this Windows session to the shared service.
			Service.InvokeVoid(UnregisterControllerSafe, false, nameof(ResetLogOutTimeOutTimer));
		}

		/// <summary>
		///     Validates the user credentials.
		/// </summary>
		/// <remarks>
		///     If the username and password (in case of plain text authentication) or the username and password hash are valid,
		///     <see cref="AuthenticationResult.IsSuccess" /> returns true; otherwise, <see cref="AuthenticationResult.ErrorMessage" /> returns
		///     an error description.
		/// </remarks>
		/// <returns>Instance of <see cref="AuthenticationResult" />.</returns>
		protected virtual AuthenticationResult ValidateUserCredentials(UserCredentials? credentials)
		{
			// The checks run in this order: empty input, unknown user, Windows password, enabled,
			// locked. An unknown user and a wrong password give the same message, so the reply
			// does not tell which of the two failed.
			if (credentials is not { IsEmpty: false })
			{
				return AuthenticationResult.InputInvalid(credentials, EmptyCredentialsMessage);
			}

			var cred = credentials.Value;
			// Check if user exists
			var identityName = cred.GetIdentityName();
			var user = UsersGateway.GetUserByName(identityName);

			if (user == null)
			{
				return AuthenticationResult.InputInvalid(credentials, LoginCommonErrorMessage);
			}

			// The password has to match the Windows account
			if (!_windowsAccounts.ValidateCredentials(cred))
			{
				return AuthenticationResult.InputInvalid(credentials, LoginCommonErrorMessage);
			}

			// Exist the user have to be enabled
			if (!user.Enabled)
			{
				return AuthenticationResult.StateInvalid(credentials, UserDisabledMessage);
			}

			// User shouldn't be blocked required by adminstrator
			if (user.Locked)
			{
				return AuthenticationResult.StateInvalid(credentials, UserLockedMessage);
			}

			return AuthenticationResult.Success(credentials);
		}

		private class AuthenticationRequest
		{
			public AuthenticationRequest(string identity, string defaultDomain, AuthenticationValidator validator)
			{
				Identity = identity;
				DefaultDomain = defaultDomain;
				Validator = validator;
			}

			public string Identity { get; }

			public string DefaultDomain { get; }

			public AuthenticationValidator Validator { get; }
		}
	}
}
