using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Auditing;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Security;
using NormeRex.Security.Common;
using NormeRex.Security.Common.Exceptions;
using NormeRex.Security.Common.UI;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.SecurityManagement.Transactions;

namespace NormeRex.Security.SecurityManagement
{
	/// <summary>
	/// Implements encapsulation of functionality and contracts for plug-ins.
	/// </summary>
	public class SecurityManager : IDisposable
	{
		// Dependencies:
		private readonly IDependencyContainer container;

		/// <summary>
		/// Provides contract to access user authentication services.
		/// </summary>
		private readonly IAuthentication authentication;

		/// <summary>
		/// Provides contract to access user management services.
		/// </summary>
		private readonly IUserManagement userManagement;

		/// <summary>
		/// Provides contract to manage system's options.
		/// </summary>
		private readonly ISecurityOptionsManagement optionsManagement;

		/// <summary>
		/// Provides contract to access authorisation services.
		/// </summary>
		private readonly IAuthorisation authorisation;

		/// <summary>
		/// Provides contract to log-in log.
		/// </summary>
		private readonly ILogInLog logInLog;

		/// <summary>
		/// Provides contract to audit trail.
		/// </summary>
		private readonly IAuditTrail auditTrail;

		/// <summary>
		/// Provides contracts for authentication UI.
		/// </summary>
		private readonly IAuthenticationDialog authenticationDialog;
		/// <summary>
		/// Optional dependency: stays null when no IApplicationContext is registered, so every use
		/// goes through a null-conditional check.
		/// </summary>
		private readonly IApplicationContext context;

		/// <summary>
		/// Manages logging to log file.
		/// </summary>
		private readonly ILog log;

		/// <summary>
		/// Determines whether to add "private" (not user based) autologin account support.
		/// </summary>
		private readonly bool autologinSupported;

		/// <summary>
		/// Determines whether the object has been disposed.
		/// </summary>
		private bool isDisposed;

		/// <summary>
		/// Shown as the log-in summary when the user's stored LastLoginAttempt is null or empty.
		/// </summary>
		private const string LASTSUMMARY_FIRST = "This is your first log in.";
		private const string AUTOLOGIN_NOT_SUPPORTED_MESSAGE =
			"Autologin account is not supported by this application.";
		/// <summary>
		/// Used as the failure message of the log-in-log entry written when an autologin request is
		/// rejected.
		/// </summary>
		private const string AUTOLOGIN_NOT_SUPPORTED_TYPE = "Application does not support an autologin account.";
		private const string AUTOLOGIN_CONCURRENT_ANALYSIS_MESSAGE =
			"There is currently an automatic analysis in progress. Please wait until that has completed and then " +
			"try again.";
		/// <summary>
		/// Log-in-log message used when an interactive log-in is refused because the autologin
		/// account is already logged in.
		/// </summary>
		private const string AUTOLOGIN_CONCURRENT_ANALYSIS_TYPE =
			"Attempt to launch the application during automatic analysis is blocked.";

		#region Contruction
		// ---------------------------------------------------------------------
		// CONSTRUCTION
		// ---------------------------------------------------------------------

		internal SecurityManager(IDependencyContainer container, bool autologinSupported)
		{
			// The container is the only source of every other dependency, so it is checked before
			// anything is resolved from it.
			if (container == null)
			{
				throw new ArgumentNullException(nameof(container));
			}

			this.container = container;
			authenticationDialog = container.Resolve<IAuthenticationDialog>();
			this.autologinSupported = autologinSupported;

			// Set services resolver.
			authentication = container.Resolve<IAuthentication>();

			// Authentication and user management are mandatory. The remaining services are
			// resolved without a null check, so later members must tolerate their absence.
			if (Authentication is null)
			{
				throw new SecurityManagerException("IAuthentication must be initialized.");
			}

			userManagement = container.Resolve<IUserManagement>();

			if (UserManagement is null)
			{
				throw new SecurityManagerException("IUserManagement must be initialized.");
			}

			// This handler is attached whether or not authentication is delegated, so summary
			// updates and exit entries run on every instance.
			Authentication.UserStateChanged += HandleUserStatesOnAllUsers;

			// Log-in/log-out auditing, lockout counting and the expired-password policy are
			// attached only when authentication is not delegated. This keeps audit and lockout
			// entries from being written twice.
			if (!Authentication.IsDelegated)
			{
				// Limit to local instance only.
				Authentication.UserStateChanged += HandleUserStatesAsController;
				Authentication.SetPolicyValidator(ValidateAuthenticationPolicy);
			}

			optionsManagement = container.Resolve<ISecurityOptionsManagement>();
			authorisation = container.Resolve<IAuthorisation>();
			logInLog = container.Resolve<ILogInLog>();
			auditTrail = container.Resolve<IAuditTrail>();
			log = container.Resolve<ILog>();

			// Options are read through OptionsManagement, so this must stay after
			// optionsManagement has been resolved.
			Authentication.ApplySecurityOptions(Options);

			// IsRegistered is tested first so that an unregistered context gives null and Resolve
			// does not throw.
			context = container.IsRegistered<IApplicationContext>()
				? container.Resolve<IApplicationContext>()
				: null;
		}

		private IDependencyContainer Container => container;

		/// <summary>
		/// Gets a reference to current <see cref="IAuthentication"/> services.
		/// </summary>
		private IAuthentication Authentication => authentication;

		/// <summary>
		/// Gets a reference to current <see cref="IUserManagement"/> services.
		/// </summary>
		private IUserManagement UserManagement => userManagement;

		/// <summary>
		/// Gets a reference to current <see cref="ISecurityOptionsManagement"/> services.
		/// </summary>
		private ISecurityOptionsManagement OptionsManagement => optionsManagement;

		/// <summary>
		/// Gets a reference to current <see cref="IAuthorisation"/> services. 
		/// </summary>
		private IAuthorisation Authorisation => authorisation;

		/// <summary>
		/// Gets a reference to the system's Log-In log.
		/// </summary>
		private ILogInLog LogInLog => logInLog;

		/// <summary>
		/// Gets a reference to the provider's Audit Trail.
		/// </summary>
		private IAuditTrail AuditTrail => auditTrail;

		/// <summary>
		/// Gets a reference to current provider's authentication dialog.
		/// </summary>
		private IAuthenticationDialog AuthenticationDialog => authenticationDialog;

		/// <summary>
		/// Gets a reference to current security context.
		/// </summary>
		private IApplicationContext Context => context;

		/// <summary>
		/// Gets a reference to log file APIs.
		/// </summary>
		private ILog Log => log;

		/// <summary>
		/// Gets a value indicating whether to add "private" (not user based) autologin account support.
		/// </summary>
		private bool ShouldClientSupportAutologin => autologinSupported;

		/// <summary>
		/// Gets a reference to current security options.
		/// </summary>
		private ISecurityOptions Options => OptionsManagement.GetOptions();

		/// <summary>
		/// Gets a value indicating whether current Authentication tool supports sessions (i.e. authenticate).
		/// </summary>
		public bool IsSessionSupported => Authentication.IsSessionSupported;

		/// <summary>
		/// Gets a reference to currently logged in user information. 
		/// </summary>
		/// <returns></returns>
		/// <exception cref="SecurityManagerException">
		/// Thrown when user is not currently logged in.
		/// </exception>
		/// <exception cref="SecurityManagerException">
		/// Thrown when user currently logged in does not exist.
		/// </exception>
		private IUserSettings GetLoggedInUserInfo()
		{
			// Checked before the settings lookup, so a missing session is reported separately from
			// a user id that has no settings.
			if (!IsLoggedIn)
			{
				throw new SecurityManagerException("User is not logged in.");
			}

			var user = UserManagement?.GetUserSettings(LoggedInUserId);
			if (user is null)
			{
				throw new SecurityManagerException("Internal application exception. Logged in user does not exist.");
			}

			return user;
		}

		/// <summary>
		/// Throws <see cref="ObjectDisposedException"/> when the object has been disposed.
		/// </summary>
		/// <exception cref="ObjectDisposedException">
		/// Thrown when the object has been disposed.
		/// </exception>
		private void CheckDisposed()
		{
			if (isDisposed)
			{
				throw new ObjectDisposedException(nameof(SecurityManager), "Cannot access a disposed object.");
			}
		}

		/// <summary>
		/// Clean up any unmanaged resources and dependencies (if necessary).
		/// </summary>
		private void DisposeComponents()
		{
			// Components are released on the first call only, so a Dispose followed by the
			// finalizer, or a repeated Dispose, does not write the exit entry twice.
			if (!isDisposed)
			{
				// The exit entry is written before Authentication is disposed, because it still
				// needs the logged-in user and the log-out timer.
				ExitApplication();
				((IDisposable) Authentication)?.Dispose();
				((IDisposable) LogInLog)?.Dispose();
				((IDisposable) AuditTrail)?.Dispose();
			}

			// Set after cleanup. If ExitApplication or a Dispose call throws, the flag stays
			// false.
			isDisposed = true;
		}

		/// <summary>
		/// Writes Exit entry to Audit Trail when user is logged in.
		/// </summary>
		private void ExitApplication()
		{
			// No exit event entry if the user wasn't logged in etc.
			if (!IsLoggedIn || !(Context?.LogExitedOnFinalize ?? false))
			{
				return;
			}

			AddAuditTrailEntryOperation("Exit Application", $"{Context.Name} application exited.");
		}
		#endregion

		#region IDisposable support
		// ---------------------------------------------------------------------
		// IDISPOSABLE SUPPORT
		// ---------------------------------------------------------------------

		/// <summary>
		/// Clean up any resources being used (IDisposable).
		/// </summary>
		public void Dispose()
		{
			DisposeComponents();
			// Cleanup has already run, so the finalizer is not needed and would repeat it.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Finalizer
		/// </summary>
		~SecurityManager()
		{
			// Runs on the finalizer thread, where the dependencies may already have been
			// finalized.
			DisposeComponents();
		}
		#endregion

		#region Audit trail
		// ---------------------------------------------------------------------
		// AUDIT TRAIL
		// ---------------------------------------------------------------------

		/// <summary>
		/// Adds an operation entry to Audit Trail.
		/// Wraps <see cref="AddAuditTrailEntryOperationUnsafe"/> method in exception handling logic.
		/// <para>Default UserId (identity name) is the current user.</para>
		/// </summary>
		/// <param name="type">
		/// Description of the type of operation (for categorisation).
		/// </param>
		/// <param name="entry">
		/// The description of what happened.
		/// </param>
		public void AddAuditTrailEntryOperation(string type, string entry)
		{
			// The wrapper swallows and logs every failure, so auditing never interrupts the
			// caller. Use the Unsafe variant when the caller must know the entry was not written.
			try
			{
				AddAuditTrailEntryOperationUnsafe(type, entry);
			}
			catch (Exception ex)
			{
				Log.Error($"AddAuditTrailEntryOperation({type},{entry}) failed.", ex);
			}
		}

		/// <summary>
		/// Variant for an explicit identity, used where the session user is not, or is no longer,
		/// the one the entry concerns.
		/// </summary>
		private void AddAuditTrailEntryOperation(string userId, string? identityName, string type, string entry)
		{
			try
			{
				// This passes userId and identityName in the order given, while the public Unsafe
				// overload passes identity name first and user id second.
				AddAuditTrailEntryOperationUnsafe(userId, identityName, type, entry);
			}
			catch (Exception ex)
			{
				Log.Error($"AddAuditTrailEntryOperation({type},{entry}) failed.", ex);
			}
		}

		/// <summary>
		/// Adds an operation entry to Audit Trail.
		/// <para>Default UserId (identity name) is the current user.</para>
		/// </summary>
		/// <param name="type">
		/// Description of the type of operation (for categorisation).
		/// </param>
		/// <param name="entry">
		/// The description of what happened.
		/// </param>
		/// <exception cref="SecurityManagerException">
		/// Thrown when there is no Audit Trail object registered.
		/// </exception>
		/// <exception cref="SecurityManagerException">
		/// Thrown when the current user is not logged in.
		/// </exception>
		/// <exception cref="AuditTrailException{String, String, Exception}">
		/// Thrown when the operation has failed.
		/// </exception>
		public void AddAuditTrailEntryOperationUnsafe(string type, string entry)
		{
			CheckDisposed();

			// Every entry from this overload is attributed to the session user, so it cannot be
			// written without one.
			if (!IsLoggedIn)
			{
				throw new SecurityManagerException("Only logged in users have access to user management.");
			}

			AddAuditTrailEntryOperationUnsafe(LoggedInIdentityName, LoggedInUserId, type, entry);
		}

		private void AddAuditTrailEntryOperationUnsafe(string userId, string? identityName, string type, string entry)
		{
			if (AuditTrail is null)
			{
				throw new SecurityManagerException("Audit trail is not implemented.");
			}

			// Every audit entry counts as user activity and pushes back the inactivity log-out.
			Authentication.ResetLogOutTimeOutTimer();

			// Add the actual entry.
			AuditTrail.AddEntry(userId, identityName, type, entry);
		}
		#endregion

		#region Currently logged-in
		// ---------------------------------------------------------------------
		// IDENTITY
		// ---------------------------------------------------------------------

		/// <summary>
		/// Adds an operation entry to Audit Trail recording that
		/// the application had been launched.
		/// <para>Default UserId (identity name) is the current user.</para>
		/// </summary>
		private void AddOperationToAuditTrailApplicationLaunched()
		{
			// No launch operation if the user wasn't logged in etc.
			if (!IsLoggedIn || string.IsNullOrEmpty(Context?.Name) || !Context.LogLaunchedOnLogIn)
			{
				return;
			}

			AddAuditTrailEntryOperation("Launch Application", $"{Context.Name} application launched.");
			applicationLaunchLogged = true;
		}

		/// <summary>
		/// Whether this application has written its launch entry; a log-in into a session that is
		/// already open writes it only once.
		/// </summary>
		private bool applicationLaunchLogged;

		/// <summary>
		/// Gets name of the currently logged in user.
		/// </summary>
		/// <exception cref="ObjectDisposedException">
		/// Thrown when the object has been disposed.
		/// </exception>
		public string? LoggedInUserName
		{
			get
			{
				CheckDisposed();
				return Authentication.LoggedInUserName;
			}
		}

		/// <summary>
		/// Gets the identity name of currently logged in user.
		/// </summary>
		/// <exception cref="ObjectDisposedException">
		/// Thrown when the object has been disposed.
		/// </exception>
		public string? LoggedInIdentityName
		{
			get
			{
				CheckDisposed();
				return Authentication.LoggedInIdentityName;
			}
		}

		/// <summary>
		/// Gets the Id (UUID) of currently logged in user.
		/// </summary>
		/// <exception cref="ObjectDisposedException">
		/// Thrown when the object has been disposed.
		/// </exception>
		public string? LoggedInUserId
		{
			get
			{
				CheckDisposed();
				return Authentication.LoggedInUserId;
			}
		}

		/// <summary>
		/// Gets value indicating whether a user is currently logged in.
		/// </summary>
		public bool IsLoggedIn => !string.IsNullOrEmpty(Authentication?.LoggedInUserName);

		/// <summary>
		/// Determines whether currently logged-in user is the Anonymous user.
		/// </summary>
		public bool IsLoggedInAnonymous => IsLoggedIn &&
		                                   string.Equals(Authentication?.LoggedInUserName, UserManagement?.AnonymousUserName, StringComparison.Ordinal);

		/// <summary>
		/// Gets full name of currently logged-in user. Full name shown in settings if available, 
		/// otherwise extracts first and last name from windows account or returns the account name.
		/// Returns <see langword="null"/> when there is no user currently logged in.
		/// </summary>
		public string? LoggedInUserFullName
		{
			get
			{
				return GetCurrentUserDisplayName();
			}
		}

		/// <summary>
		/// Guest is returned when nobody is logged in, which makes CanManageSecuritySettings false
		/// for every console access setting.
		/// </summary>
		public UserLevel LoggedInUserLevel
		{
			get
			{
				if (!IsLoggedIn)
				{
					return UserLevel.Guest;
				}

				return GetLoggedInUserInfo().Level;
			}
		}

		/// <summary>
		/// Gets the last log-in summary.
		/// </summary>
		public string? LoggedInLastSummary { get; private set; }

		/// <summary>
		/// Determines display name of the current user.
		/// </summary>
		private string? GetCurrentUserDisplayName()
		{
			Log.Debug($"{GetType()}.{nameof(GetCurrentUserDisplayName)}");
			if (!IsLoggedIn)
			{
				return null;
			}

			var name = GetLoggedInUserInfo().GetDisplayName();
			Log.Debug("Resolved display Name: `" + name + "`");

			return name;
		}

		/// <summary>
		/// Manages logging in attempts.
		/// </summary>
		private readonly LoginAttemptsCounter LoginAttemptsCounter = new LoginAttemptsCounter();

		/// <summary>
		/// Manages opening log-in dialog and actually logging in the user.
		/// </summary>
		/// <param name="autologin">
		/// Determines whether to load the last user.
		/// </param>
		public async Task<bool> LogIn(bool autologin = false)
		{
			// An autologin request is refused unless this instance was built with autologin
			// support.
			if (!CheckShouldClientAutologin(autologin))
			{
				return false;
			}

			// If the anonymous (autologin) account already holds the session, an interactive
			// log-in is refused. That session belongs to the automatic analysis.
			if (!CheckExcludeAnalysisStartup(autologin))
			{
				return false;
			}

			var result = false;
			var wasLoggedIn = IsLoggedIn;

			// A repeated autologin reuses the existing anonymous session. Without autologin
			// support, the result stays false and no new log-in is attempted.
			if (IsLoggedIn && IsLoggedInAnonymous && autologin)
			{
				if (ShouldClientSupportAutologin)
				{
					Log.Info("LogIn. Already logged in with autologin account.");
					result = true;
				}
			}
			else
			{
				result = await PerformLogIn(autologin);
			}

			// The configuration is re-read after every log-in attempt, whether or not it
			// succeeded.
			UserManagement.ReadConfig();

			// Writes nothing unless someone is logged in and the context asks for a launch entry.
			if (!wasLoggedIn || !applicationLaunchLogged)
			{
				AddOperationToAuditTrailApplicationLaunched();
			}

			Log.Debug($"{GetType()}.{nameof(LogIn)}: returns {result}");
			return result;
		}

		private bool CheckShouldClientAutologin(bool autologin)
		{
			if (!autologin || ShouldClientSupportAutologin)
			{
				return true;
			}

			LogInAttempt(AUTOLOGIN_NOT_SUPPORTED_TYPE);
			AuthenticationDialog.DisplayError(AUTOLOGIN_NOT_SUPPORTED_MESSAGE);
			return false;
		}

		private bool CheckExcludeAnalysisStartup(bool autologin)
		{
			if (!IsLoggedIn || !IsLoggedInAnonymous || autologin)
			{
				return true;
			}

			LogInAttempt(AUTOLOGIN_CONCURRENT_ANALYSIS_TYPE);
			AuthenticationDialog.DisplayError(AUTOLOGIN_CONCURRENT_ANALYSIS_MESSAGE);
			return false;
		}

		/// <summary>
		/// Rejected autologin attempts are recorded under a fixed account name and id, not under a
		/// real user.
		/// </summary>
		private void LogInAttempt(string message) =>
			WithLoginLog(l => l.LogLogInAttempt("MAD Autologin", "fa364d55-a888-47b2-a75b-35f77576ab6d", false, message));

		private async Task<bool> PerformLogIn(bool autologin)
		{
			Log.Debug($"{GetType()}.{nameof(PerformLogIn)}({autologin}.");
			CheckDisposed();
			var result = await Authentication.LogIn(autologin, false);
			Log.Debug($"{GetType()}.{nameof(PerformLogIn)}. Result: {result}");
			return result;
		}
		#endregion

		#region Authentication logic
		// ---------------------------------------------------------------------
		// AUTHENTICATION LOGIC
		// ---------------------------------------------------------------------

		/// <summary>
		/// Manages logging out of current user.
		/// </summary>
		public async Task<bool> LogOut()
		{
			CheckDisposed();

			try
			{
				// The exception is turned into false so that callers can treat "nobody to log out"
				// the same as a refused log-out.
				return await Authentication.LogOut();
			}
			catch (UserNotLoggedInException ex)
			{
				Log.Error("User was not logged in.", ex);
				return false;
			}
		}

		/// <summary>
		/// Authenticates a given user (can be used for signing purposes).
		/// </summary>
		/// <param name="userName">Name of the user to authenticate.</param>
		/// <param name="password">Password to use for authentication.</param>
		/// <returns><see langword="true"/> if user has successfully authenticated.</returns>
		public bool Authenticate(string? userName, string? password)
		{
			// Signing-type authentication needs a real logged-in user. Anonymous sessions and
			// sessions with no user are rejected without an audit entry.
			if (!IsLoggedIn || IsLoggedInAnonymous)
			{
				Log.Debug(
					$"Authentication attempt was rejected for an unauthenticated user. Tried to authenticate as `{userName}`.");
				return false;
			}

			var result = Authentication.Authenticate(userName, password);
			// Both success and failure are audited. Only the outcome is recorded, never the user
			// name that was tried.
			AddAuditTrailEntryOperation("Authentication",
				"Authentication attempt was a " + (result ? "success" : "failure") + ".");
			return result;
		}

		/// <summary>
		/// Logs the currently logged in user with {ExplicitAuthentication} as <see langword="true"/>.
		/// </summary>
		public Task DisplayCurrentAuthentication() => Authentication.LogIn(false, true);

		/// <summary>
		/// Resets timeouts timer.
		/// </summary>
		public void ResetLogOutTimeOutTimer() => Authentication.ResetLogOutTimeOutTimer();

		/// <summary>
		/// Attached only on a non-delegated instance, so these audit and lockout actions run once,
		/// where authentication actually happens.
		/// </summary>
		private void HandleUserStatesAsController(object? sender, UserStateChangedEventArgs e)
		{
			Log.Debug(
				$"{nameof(SecurityManager)}.{nameof(HandleUserStatesAsController)}({e.IdentityName};{e.State};{e.ErrorMessage}).");

			switch (e.State)
			{
				case SessionChangedState.LoggedInToSession:
					HandleUserLoggedIn(e);
					break;

				case SessionChangedState.SessionSuspended:
					AddAuditTrailEntryOperation("Authentication", $"{LoggedInUserName} session was suspended due to inactivity.");
					break;

				case SessionChangedState.SessionResumed:
					AddAuditTrailEntryOperation("Authentication", $"{LoggedInUserName} session was resumed.");
					break;

				case SessionChangedState.SessionUnauthenticated:
					// Log-outs are audited only when explicit authentication is configured.
					if (ExplicitAuthentication)
					{
						LogOut(e.IdentityName, e.UserId);
					}

					break;

				case SessionChangedState.LogInFailed:
					HandleLogInFailed(e);
					break;

				case SessionChangedState.ReAuthentication:
					HandleReAuthentication(e);
					break;
			}
		}

		private void HandleLogInFailed(UserStateChangedEventArgs e)
		{
			// Failures with no identity name are ignored, because counting and locking are keyed
			// by name.
			if (Str.E(e.IdentityName))
			{
				return;
			}

			WithLoginLog(l => l.LogLogInAttempt(e.IdentityName, e.UserId, false, e.ErrorMessage));

			// The counter is incremented before the lockout check, so the attempt that reaches the
			// limit is the one that locks the account.
			LoginAttemptsCounter.Increment(e.IdentityName);

			// The lockout applies only under explicit authentication. For example, with a limit of
			// 3, the third failure for a name sets the user locked.
			LogUnsuccessfulLogInAttempt(e.IdentityName, e.UserId);

			UpdateLoginSummaryForLoggedInUser(e.UserId);
		}

		private void HandleUserLoggedIn(UserStateChangedEventArgs e)
		{
			// The configuration is refreshed first, because the audit choice below depends on
			// ExplicitAuthentication.
			UserManagement.ReadConfig();

			HandleUserLoginAttempt(e);
			// The previous summary is captured into LoggedInLastSummary before the next line
			// overwrites the stored one with the current time.
			UpdateLoginSummaryFailed();

			UpdateLoginSummaryForUserId(e.UserId);
		}

		private void LogOut(string? userId, string? explicitId)
		{
			var message = $"User {userId} was logged out.";
			AddAuditTrailEntryOperation(userId, explicitId, "Authentication", message);

			WithLoginLog(l => l.LogLogOut(userId, explicitId, message));
		}

		private void HandleReAuthentication(UserStateChangedEventArgs e)
		{
			var message = $"The current user session has timed out. User {e.IdentityName} was logged out automatically.";
			AddAuditTrailEntryOperation(e.IdentityName, e.UserId, "Authentication", message);

			WithLoginLog(l => l.LogLogOut(e.IdentityName, e.UserId, message));
		}

		/// <param name="userName"></param>
		/// <param name="userId"></param>
		/// <returns>false, when the password has expired and was not changed. Otherwise - true.</returns>
		private bool ValidateAuthenticationPolicy(string userName, string userId)
		{
			// This runs after credentials have been accepted, so the failed-attempt count for the
			// name is cleared here.
			Log.Debug("ValidateAuthenticationPolicy");
			LoginAttemptsCounter.Reset(userName);
			if (!IsPasswordExpired(userName))
			{
				return true;
			}

			// The stored summary records this log-in, even though it happened with an expired
			// password.
			UpdateLoginSummaryForUserId(userId);
			InformUserCredentialsNotValid(userName, userId);
			var passwordChanged = PerformPasswordChange(userName, userId);
			LogUpdatePassword(userName, userId, passwordChanged);

			// When the mandatory change is declined, an exit entry is written if no session has
			// been established yet.
			if (!passwordChanged)
			{
				if (!IsLoggedIn)
				{
					LogOut(userName, userId);
				}
			}

			return passwordChanged;
		}

		private void InformUserCredentialsNotValid(string userName, string userId)
		{
			Log.Info(
				$"Password has expired, {userName} will be prompted to change it.");

			var message =
				$"User {userName} logged in with expired credentials. Password must be updated to proceed.";

			AddAuditTrailEntryOperation(userName, userId, "Authentication", message);

			WithLoginLog(l => l.LogLogInAttempt(userName, userId, true, message));
		}

		private void LogUpdatePassword(string userName, string userId, bool passwordChanged)
		{
			Log.Debug($"Password was changed: {passwordChanged}");

			var message = passwordChanged
				? $"{userName} has updated their credentials successfully."
				: $"{userName} credentials was not updated.";

			AddAuditTrailEntryOperation(userName, userId, "Authentication", message);
		}

		private bool IsPasswordExpired(string? userName) => Authentication.IsPasswordExpired(userName);

		private void LogUnsuccessfulLogInAttempt(string? userName, string? userId)
		{
			if (!ExplicitAuthentication)
			{
				return;
			}

			// The lock applies when the count reaches the configured limit. It is not applied when
			// the count is below it.
			if (LoginAttemptsCounter.Get(userName) < Options.FailedLoginAttemptsCount)
			{
				return;
			}

			// Lock user if too many login attempts.
			UserManagement.SetUserLockedState(userId, true);

			var message = "User has reached a limit of unsuccessful log in attempts " +
			              $"({Options.FailedLoginAttemptsCount}) and was locked out.";

			WithLoginLog(l => l.LogUserLockedOut(userName, userId, message));
		}

		private void HandleUserLoginAttempt(UserStateChangedEventArgs e)
		{
			var id = new
			{
				name = e.IdentityName,
				userId = e.UserId
			};

			// Under explicit authentication the event is a log-in. Otherwise it is recorded as a
			// plain authentication.
			if (ExplicitAuthentication)
			{
				var message = $"User {id.name} was logged in.";
				AddAuditTrailEntryOperation(id.name, id.userId, "Authentication", message);
				WithLoginLog(l => l.LogLogInAttempt(id.name, id.userId, true, message));
			}
			else
			{
				var message = $"Authenticated as {id.name}.";
				AddAuditTrailEntryOperation(id.name, id.userId, "Authentication", message);
				WithLoginLog(l => l.LogAuthentication(id.name, id.userId, message));
			}
		}

		private void UpdateLoginSummaryForUserId(string? userId)
		{
			// DateTime.Now is formatted in local time, for example "05 March 2024, 14:07".
			UserManagement.SetUserLoginSummary(userId,
				$"You last logged in successfully on {DateTime.Now:dd MMMM yyyy, HH:mm}");
		}

		private void UpdateLoginSummaryFailed()
		{
			// Reads the summary left by the previous log-in or failed attempt. The name says
			// "failed", but this runs on every successful log-in.
			LoggedInLastSummary = UserManagement?.GetUserSettings(LoggedInUserId)?.LastLoginAttempt;

			if (Str.E(LoggedInLastSummary))
			{
				LoggedInLastSummary = LASTSUMMARY_FIRST;
			}
		}

		private void UpdateLoginSummaryForLoggedInUser(string? userId)
		{
			var userInfo = UserManagement.GetUserSettings(userId);
			if (userInfo is null)
			{
				return;
			}

			// A locked account gets a dated warning. An unlocked one gets an undated warning.
			// Either way, the text replaces the stored summary.
			var prefix = userInfo.IsLocked
				? $"A log in attempt was made on your locked account on {DateTime.Now:dd MMMM yyyy, HH:mm}"
				: "WARNING: An unsuccessful log in attempt was made on your account";

			UserManagement.SetUserLoginSummary(userInfo.UserId, prefix);
		}


		// ---------------------------------------------------------------------
		// USER STATES
		// ---------------------------------------------------------------------

		private void HandleUserStatesOnAllUsers(object? sender, UserStateChangedEventArgs e)
		{
			// The trace text names a different handler than this method.
			Log.Trace($"{"HandleUserStatesAsClient"}({e.State})");

			switch (e.State)
			{
				case SessionChangedState.LoggedInToSession:
					{
						UpdateLoginSummaryFailed();

						// Read on starting as it may change during the session.
						UserManagement.ReadConfig();

						break;
					}
				case SessionChangedState.SessionUnauthenticated:
					{
						// The exit entry is written under the identity carried by the event,
						// because the session user may already be cleared.
						if (Context?.LogExitedOnLogOut ?? false)
						{
							AddAuditTrailEntryOperation(e.IdentityName, e.UserId, "Exit Application",
								$"{Context.Name} application exited.");
						}

						break;
					}
			}
		}
		#endregion Authentication Logic

		#region Authorisation
		// ---------------------------------------------------------------------
		// AUTHORISATION LOGIC
		// ---------------------------------------------------------------------

		public AuthorisationGroup? AuthorizationGroup => Authorisation.GetAuthorisationGroupDetails(GetLoggedInUserInfo().Group);

		/// <summary>
		/// Determines whether currently logged in user can perform a specific operation.
		/// </summary>
		/// <param name="definition">Name of the definition to check for.</param>
		/// <param name="operation">Name of the operation to check for.</param>
		/// <returns>
		/// <c>true</c> when the currently logged in user has specific operation
		/// authorisation for given definition.
		/// </returns>
		public bool CanUserPerformOperation(string? definition, string operation)
		{
			CheckDisposed();

			// An empty group means no operation is allowed, whether the cause is no session or a
			// user with no group.
			var group = IsLoggedIn ? GetLoggedInUserInfo()?.Group : default;
			if (string.IsNullOrEmpty(group))
			{
				return false;
			}

			return Authorisation.CanUserPerformOperation(group, definition, operation);
		}

		/// <summary>
		/// Determines whether currently logged in user can sign a document.
		/// </summary>
		/// <param name="reasonId">Id of the signing reason.</param>
		/// <param name="isProtocol">Whether the document is a protocol.</param>
		/// <returns>
		/// <c>true</c> when the currently logged in user is authorised
		/// to sign for the given reason.
		/// </returns>
		public bool CanUserSignDocument(string reasonId, bool isProtocol)
		{
			CheckDisposed();

			var group = IsLoggedIn ? GetLoggedInUserInfo()?.Group : default;
			if (string.IsNullOrEmpty(group))
			{
				return false;
			}

			return Authorisation.CanUserSignDocument(group, reasonId, isProtocol);
		}

		/// <summary>
		/// Reloads authorisation rules from local or remote sources.
		/// </summary>
		public void ReloadAuthorizations() => Authorisation.Initialise();

		public ElectronicSignatureDefinitions? GetElectronicSignatureDefinitions()
		{
			return Authorisation.GetElectronicSignaturesDefinitions();
		}
		#endregion

		/// <summary>
		/// Resolved again on every access, not cached.
		/// </summary>
		private ISystemContext SystemContext => Container.Resolve<ISystemContext>();

		/// <summary>
		/// Manages displaying User Management Console.
		/// </summary>
		/// <param name="ownerWindowHandle">
		/// Manages owner of new window display.
		/// </param>
		/// <exception cref="SecurityManagerException">
		/// Thrown when user is not logged in.
		/// </exception>
		/// <exception cref="SecurityManagerException">
		/// Thrown when user doesn't have sufficient rights to perform this
		/// operation.
		/// </exception>
		public async Task DisplayUserManagementConsole(object? ownerWindowHandle)
		{
			CheckDisposed();

			// Makes sure a session exists. If the anonymous session is active, this returns false
			// and the console stays closed.
			if (!await LogIn())
			{
				// Logging in is mandatory.
				return;
			}

			ValidateCanAccessLoggedInUser();

			var target = ownerWindowHandle as Window;
			target?.Focus();
			// The console runs in a child container with audited services bound to the current
			// user. Disposing it releases those services before the parent container.
			using (var container = CreateLoggedInChildEnugh(GetCurrentUser()))
			{
				container.Resolve<IUserManagementConsole>().Display(ownerWindowHandle);
			}

			// The console may have changed the options, so they are applied again after it closes.
			Authentication.ApplySecurityOptions(Options);
		}

		private void ValidateCanAccessLoggedInUser()
		{
			var userInfo = GetLoggedInUserInfo();
			if (!CanManageSecuritySettings(userInfo.Level))
			{
				throw new SecurityManagerException(
					"The Security Management tool is protected and cannot be accessed without specific permission.");
			}
		}

		/// <summary>
		/// Determines whether the current user has rights
		/// to manage the security (open console for example).
		/// </summary>
		/// <returns></returns>
		public bool CanManageSecuritySettings() => CanManageSecuritySettings(LoggedInUserLevel);

		private bool CanManageSecuritySettings(UserLevel level)
		{
			// A Windows administrator still needs a level above Guest.
			var isAdmin = SystemContext.IsCurrentUserWinAdmin && level != UserLevel.Guest;
			var isSupervisor = level == UserLevel.UserAdministrator || level == UserLevel.SystemAdministrator;

			// With the SecurityWindowsAdministrator setting, both conditions are required. Any
			// unknown setting denies access.
			switch (UserManagement.ConsoleAccess)
			{
				case SecurityLevels.SecurityAdministrator:
					return isSupervisor;
				case SecurityLevels.WindowsAdministrator:
					return isAdmin;
				case SecurityLevels.SecurityWindowsAdministrator:
					return isAdmin && isSupervisor;
				default:
					return false;
			}
		}

		/// <summary>
		/// Manages displaying Change Password dialog.
		/// </summary>
		/// <param name="ownerWindowHandle">
		/// Manages owner of new window display.
		/// </param>
		/// <param name="isMandatory">
		/// When <c>true</c> changing password is mandatory and cannot just be cancelled but
		/// exiting the application is possible.
		/// </param>
		/// <exception cref="SecurityManagerException">
		/// Thrown when user is not logged in.
		/// </exception>
		public async Task<bool> DisplayChangePassword(object? ownerWindowHandle, bool isMandatory)
		{
			CheckDisposed();

			// A log-in is attempted only when there is no session. Failing it throws an exception
			// instead of returning false.
			if (!IsLoggedIn && !await LogIn())
			{
				throw new SecurityManagerException("Only logged in users can change their passwords.");
			}

			return DisplayChangePassword(ownerWindowHandle, LoggedInIdentityName, LoggedInUserId, isMandatory);
		}

		private bool DisplayChangePassword(object? ownerWindowHandle, string userName, string userId, bool isMandatory)
		{
			Log.Debug($"{GetType()}.{nameof(DisplayChangePassword)}({userName},{userId})");
			CheckDisposed();

			if (Str.E(userName))
			{
				Log.Error("The identity name is not specified for DisplayChangePassword.");
				throw new SecurityManagerException("Internal configuration error. Please contact administrator for support.");
			}

			// Non-local (domain) users cannot change passwords here. They get an error dialog and
			// the result is false.
			if (!CanChangePassword(userName, isMandatory))
			{
				return false;
			}

			// Need to change user to get access.
			var prevUser = new CurrentUser(userName, userId, null);

			bool result;

			using (var each = CreateLoggedInChildEnugh(prevUser))
			{
				result = each.Resolve<IUserManagementConsole>().DisplayChangePassword(ownerWindowHandle, isMandatory);
			}

			const string title = "Change Password";
			// A refused mandatory change is reported as a log-out. ValidateAuthenticationPolicy
			// then returns false for that log-in.
			if (isMandatory && !result)
			{
				AuthenticationDialog.DisplayError("The password was not updated. User was logged out.", title);
			}

			return result;
		}

		/// <summary>
		/// Can only change password for local users on client side. It is assumed
		/// that for domain users it is being handled by the user via windows account
		/// settings.
		///
		/// However when the domain user is mandatory password change (e.g. from login dialog),
		/// error dialog appears.
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="isMandatory"></param>
		/// <returns></returns>
		private bool CanChangePassword(string userName, bool isMandatory)
		{
			if (Identity.IsLocalUser(userName))
			{
				return true;
			}

			var message = isMandatory
				? "The password on your account must be changed before it can be used.\r\n" +
				  "Please change your account password and try again. (This can be done from your "
				  + "Windows account settings or please contact your administrator.)"
				: "Password modification is not currently supported for domain users from NormeRex Desktop. Please "
				  + "use Windows account settings to change your password or contact your administrator.";

			const string title = "Change Password";
			AuthenticationDialog.DisplayError(message, title);
			return false;
		}

		/// <summary>
		/// "Switches" security in the container.
		/// </summary>
		private IDependencyContainer CreateLoggedInChildEnugh(CurrentUser user)
		{
			// Each call builds a separate child, so audited services never outlive one console
			// display. The caller owns the container and must dispose it.
			var child = Container.CreateChildContainer();
			child.RegisterInstance(user);

			// Register the object so it can be disposed before the parent container.
			var entity = child.Resolve<AuditedUserManagement>();
			child.RegisterInstance(entity);
			child.RegisterSingleton<IUserManagement, AuditedUserManagement>();

			child.RegisterSingleton<TransactionUserManagement>();

			var auth = child.Resolve<AuditedAuthorisation>();
			child.RegisterInstance(auth);
			child.RegisterSingleton<IAuthorisation, AuditedAuthorisation>();

			// Rejects a group configuration that would leave no groups. Null means the set is
			// valid.
			child.RegisterInstance(new GroupCollectionValidator(authorisations =>
			{
				if (authorisations.Any())
				{
					return null;
				}

				return "At least one group should be present.";
			}));

			child.RegisterSingleton<TransactionGroupManagement>();

			var tran = child.Resolve<AuditedSecurityOptionsManagement>();
			child.RegisterInstance(tran);
			child.RegisterSingleton<ISecurityOptionsManagement, AuditedSecurityOptionsManagement>();

			child.RegisterSingleton<TransactionSecurityOptionsManagement>();

			child.RegisterSingleton<ISecurityMonitor, SecurityMonitor>();

			child.RegisterSingleton<ExceptionHandler>();

			return child;
		}

		private CurrentUser GetCurrentUser() => new CurrentUser(LoggedInIdentityName, LoggedInUserId,
			LoggedInLastSummary);

		/// <summary>
		/// Log-in-log failures are swallowed, so a log-in or log-out is never aborted by the log.
		/// They go to the shared logger, not to Log.
		/// </summary>
		private void WithLoginLog(Action<ILogInLog>? a)
		{
			try
			{
				a?.Invoke(LogInLog);
			}
			catch (Exception e)
			{
				NormeRex.Common.Logger.Error("UseLoginLog: Operation failed.", e);
			}
		}

		/// <summary>
		/// Can be used to determine if anonymous login is allowed.
		/// </summary>
		public bool IsAnonymousAllowed => !string.IsNullOrEmpty(UserManagement?.AnonymousUserName);

		/// <summary>
		/// Determines whether password validation is in use and the app should
		/// attempt it on ChangePassword.
		/// </summary>
		public bool PasswordValidation => UserManagement.PasswordValidation;

		public bool ExplicitAuthentication => UserManagement.ExplicitAuthentication;

		/// <summary>
		/// Reloads without authenticating and without a callback.
		/// </summary>
		public void ReloadUsers() => UserManagement.ReloadData(false);

		public IEnumerable<IUserSettings> GetUsers() => UserManagement.GetUsers();

		public IUserSettings GetUserSettings(string userId) => UserManagement.GetUserSettings(userId);

		/// <summary>
		/// Used only for the expired-password policy, so the change is always mandatory and has no
		/// owner window.
		/// </summary>
		private bool PerformPasswordChange(string? userName, string? userId) =>
			DisplayChangePassword(null, userName, userId, true);
	}
}
