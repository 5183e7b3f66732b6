using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using NormeRex.PlugIns.Interfaces.Security;

namespace SecurityManagementLibrary
{
	/// <summary>
	/// Defines security options. 
	/// </summary>
	public class SecurityOptions : ISecurityOptions
	{
		/// <summary>
		/// Gets the number of failed login attempts (total).
		/// </summary>
		public int FailedLoginAttemptsCount { get; private set; }

		/// <summary>
		/// Gets the days count to enforce the password aging.
		/// </summary>
		public int PasswordAging { get; private set; }

		/// <summary>
		/// Gets the number of passwords to track in history.
		/// </summary>
		public int PasswordHistoryCount { get; private set; }

		/// <summary>
		/// Gets the minimum length of user's password.
		/// </summary>
		public int PasswordMinLength { get; private set; }

		/// <summary>
		/// Gets the option to enable encryption of password.
		/// </summary>
		public bool EncryptPassword { get; private set; }

		/// <summary>
		/// Gets the encryption key to be used for passwords encryption.
		/// </summary>
		public string EncryptionKey { get; private set; }

		/// <summary>
		/// Gets the duration of session in hours.
		/// </summary>
		public int SessionDuration { get; private set; }

		/// <summary>
		/// Processes do not share a log in session in this generation: false.
		/// </summary>
		public bool SynchronizeMultipleProcesses { get; private set; }

		/// <summary>
		/// No authentication controller is named in this generation: null.
		/// </summary>
		public string AuthenticationControllerAssemblyName { get; private set; }

		/// <summary>
		/// Constructs an instance of the class filling all the options specified in parameters.
		/// </summary>
		/// <param name="failedLoginCount">The number of failed login attempts (total).</param>
		/// <param name="passwordAging">The days count to enforce the password aging.</param>
		/// <param name="passwordHistoryCount">The number of passwords to track in history.</param>
		/// <param name="passwordMinLength">The minimum length of user's password.</param>
		/// <param name="sessionDuration">The duration of session in hours.</param>
		/// <param name="encryptPassword">The option to enable encryption of password.</param>
		/// <param name="encryptionKey">The encryption key to be used for passwords encryption.</param>
		public SecurityOptions(int failedLoginCount, int passwordAging, int passwordHistoryCount, int passwordMinLength, int sessionDuration, bool encryptPassword, string encryptionKey)
		{
			// Five of the parameters are ints, so a caller that swaps positional arguments
			// compiles without error. GetOptions passes them in declaration order.
			SessionDuration = sessionDuration;
			EncryptPassword = encryptPassword;
			EncryptionKey = encryptionKey;
			PasswordMinLength = passwordMinLength;
			PasswordHistoryCount = passwordHistoryCount;
			PasswordAging = passwordAging;
			FailedLoginAttemptsCount = failedLoginCount;
		}
	}

	/// <summary>
	/// Provides functionality to manage security options (actually to read and maintain
	/// the security-related part of application configuration).
	/// </summary>
	public class SecurityOptionsManagement : ISecurityOptionsManagement
	{
		/// <summary>
		/// These strings are the appSettings keys in the configuration file. Renaming one makes
		/// existing files fail to load that option, and the proxy's audit record spells the same
		/// names out literally.
		/// </summary>
		private const string FailedLoginCountKey = "FailedLoginAttemptsCount";
		private const string PasswordAgingKey = "PasswordAging";
		private const string PasswordHistoryCountKey = "PasswordHistoryCount";
		private const string PasswordMinLengthKey = "PasswordMinLength";
		private const string SessionDurationKey = "SessionDuration";
		private const string EncryptPasswordKey = "EncryptPassword";
		private const string EncryptionKeyKey = "EncryptionKey";

		/// <summary>
		/// The same Configuration instance is read by GetOptions and written by SaveOptions. Values
		/// saved through this object are visible to later reads through it.
		/// </summary>
		private readonly Configuration _settings;

		/// <summary>
		/// Constructs an instance of the class getting its options from a configuration file specified in parameters.
		/// </summary>
		/// <param name="settings">A configuration instance to be used for settings management.</param>
		public SecurityOptionsManagement(Configuration settings)
		{
			if (settings == null) throw new ArgumentNullException("settings");

			_settings = settings;
		}

		#region ISecurityOptionsManagement

		/// <summary>
		/// Gets the security options currently stored in the configuration.
		/// </summary>
		/// <returns>An object that defines the security options requested.</returns>
		/// <exception cref="SecurityManagerException">Thrown if some of the settings is missing
		/// or has an unexpected format (the details are provided internally).
		/// </exception>
		public ISecurityOptions GetOptions()
		{
			int failedLoginCount;
			int passwordAging;
			int passwordHistoryCount;
			int passwordMinLength;
			int sessionDuration;
			bool encryptPassword;
			string encryptionKey;
			// errSettingName is set before each read so the handlers can name the key that failed.
			// Its initial empty value appears only if a failure happens before the first key is
			// read.
			string errSettingName = "";

			try
			{
				var appSettings = _settings.AppSettings;

				errSettingName = FailedLoginCountKey;
				// A missing key makes Settings[key] null, and reading .Value throws
				// NullReferenceException, reported as "not present". Empty or non-numeric text
				// gives FormatException. A value beyond the int range, such as "3000000000", gives
				// OverflowException, which is only rethrown unchanged by the general handler.
				failedLoginCount = int.Parse(appSettings.Settings[FailedLoginCountKey].Value, CultureInfo.InvariantCulture);

				errSettingName = PasswordAgingKey;
				passwordAging = int.Parse(appSettings.Settings[PasswordAgingKey].Value, CultureInfo.InvariantCulture);

				errSettingName = PasswordHistoryCountKey;
				passwordHistoryCount = int.Parse(appSettings.Settings[PasswordHistoryCountKey].Value, CultureInfo.InvariantCulture);

				errSettingName = PasswordMinLengthKey;
				passwordMinLength = int.Parse(appSettings.Settings[PasswordMinLengthKey].Value, CultureInfo.InvariantCulture);

				errSettingName = SessionDurationKey;
				sessionDuration = int.Parse(appSettings.Settings[SessionDurationKey].Value, CultureInfo.InvariantCulture);

				errSettingName = EncryptPasswordKey;
				// bool.Parse ignores case and surrounding whitespace but accepts only "true" or
				// "false". "1" or "yes" throws FormatException. SaveOptions writes the lowercase
				// form, which reads back correctly.
				encryptPassword = bool.Parse(appSettings.Settings[EncryptPasswordKey].Value);

				errSettingName = EncryptionKeyKey;
				// Only a missing key fails here. An empty encryption key is returned as is.
				encryptionKey = appSettings.Settings[EncryptionKeyKey].Value;

			}
			catch (NullReferenceException ex)
			{
				throw new SecurityManagerException(errSettingName + " setting was not present in the app configuration", ex);
			}
			catch (FormatException ex)
			{
				throw new SecurityManagerException(errSettingName + " value has unexpected format", ex);
			}
			catch (Exception ex)
			{
				// Any other exception is written to debug output, and "throw;" rethrows it with
				// its original stack trace.
				Debug.WriteLine(ex.Message);
				throw;
			}

			return new SecurityOptions(failedLoginCount, passwordAging, passwordHistoryCount, passwordMinLength,
				sessionDuration, encryptPassword, encryptionKey);
		}

		/// <summary>
		/// Saves the password management options
		/// currently defined in the associated configuration and session duration.
		/// </summary>
		/// <param name="securityOptions">The security options to set.</param>
		/// <param name="passwordManagement">Specifies if password management options should
		/// be saved at all (because they may not be applicable, so this method makes a selection itself).</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="securityOptions"/> parameter value
		/// is null.</exception>
		/// <exception cref="ConfigurationException">Thrown if any error occurs while trying
		/// to save the new information
		/// to the associated configuration file.
		/// </exception>
		public void SaveOptions(ISecurityOptions securityOptions, bool passwordManagement)
		{
			if (securityOptions == null)
			{
				throw new ArgumentNullException("securityOptions");
			}

			try
			{
				var settings = _settings.AppSettings.Settings;
				// Session duration is always written. The password-related keys, including
				// EncryptPassword and EncryptionKey, are written only when passwordManagement is
				// true and are otherwise left unchanged in the file.
				AddOrUpdateSetting(settings, SessionDurationKey, securityOptions.SessionDuration.ToString(CultureInfo.InvariantCulture));
				if (passwordManagement)
				{
					AddOrUpdateSetting(settings, FailedLoginCountKey, securityOptions.FailedLoginAttemptsCount.ToString(CultureInfo.InvariantCulture));
					AddOrUpdateSetting(settings, PasswordAgingKey, securityOptions.PasswordAging.ToString(CultureInfo.InvariantCulture));
					AddOrUpdateSetting(settings, PasswordHistoryCountKey, securityOptions.PasswordHistoryCount.ToString(CultureInfo.InvariantCulture));
					AddOrUpdateSetting(settings, PasswordMinLengthKey, securityOptions.PasswordMinLength.ToString(CultureInfo.InvariantCulture));
					AddOrUpdateSetting(settings, EncryptPasswordKey, securityOptions.EncryptPassword.ToString().ToLowerInvariant());
					AddOrUpdateSetting(settings, EncryptionKeyKey, securityOptions.EncryptionKey);
				}

				// Nothing reaches the file until this call. If Save throws, the in-memory
				// Configuration keeps the new values, so a later GetOptions on the same instance
				// returns them.
				_settings.Save();
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// The key is added when absent and its value replaced when present, so a key never appears
		/// twice in the collection.
		/// </summary>
		private void AddOrUpdateSetting(KeyValueConfigurationCollection settings, string key, string value)
		{
			var setting = settings[key];
			if (setting == null)
			{
				settings.Add(key, value);
			}
			else
			{
				setting.Value = value;
			}
		}

		#endregion
	}

    /// <summary>
    /// Represents security options management proxy with audit trail.
    /// <para/>Provides all mandatory functionality to work with settings required for security management
    /// with automatic audit trail of all changes.
    /// </summary>
    public class SecurityOptionsManagementProxy : ISecurityOptionsManagement
    {
        private readonly ISecurityOptionsManagement _workerInstance;
        private readonly IAuditTrail _auditTrail;
        private readonly string _userName;

        /// <summary>
        /// Constructs a proxy instance with reference to a worker instance.
        /// </summary>
        /// <param name="workerInstance">An instance of a class that implements security options management.
        /// Mandatory.</param>
        /// <param name="auditTrail">An instance of a class that implements audit trail management.
        /// Mandatory.</param>
        /// <param name="userName">Name of user that started the current administration session. Mandatory.</param>
        public SecurityOptionsManagementProxy(ISecurityOptionsManagement workerInstance, IAuditTrail auditTrail, string userName)
        {
            // An audit trail is required, so this proxy can only be built where an audit trail
            // module exists. _userName is the administrator recorded on every entry.
            if (workerInstance == null) throw new ArgumentNullException("workerInstance");
            if (auditTrail == null) throw new ArgumentNullException("auditTrail");
            if (string.IsNullOrEmpty(userName)) throw new ArgumentException("Correct non-empty user name is required", "userName");

            _workerInstance = workerInstance;
            _auditTrail = auditTrail;
            _userName = userName;
        }

        /// <summary>
        /// Gets the security options provided by the worker instance.
        /// </summary>
        /// <returns>An object that defines the security options requested.</returns>
        public ISecurityOptions GetOptions()
        {
            // Reads are passed straight through and are not audited.
            return _workerInstance.GetOptions();
        }

        /// <summary>
        /// Saves the security options via the worker instance.
        /// <para/>Records an audit trail entry for this operation.
        /// </summary>
        /// <param name="securityOptions">The security options to set.</param>
        /// <param name="passwordManagement">Specifies if password management options should
        /// be saved at all (because they may not be applicable, so this method makes a selection itself).</param>
        public void SaveOptions(ISecurityOptions securityOptions, bool passwordManagement)
        {
            // The audit entry is added only after the worker's save returns. A failed save leaves
            // no entry, and if AddEntry throws, the options are already saved.
            _workerInstance.SaveOptions(securityOptions, passwordManagement);
            _auditTrail.AddEntry(_userName, "SaveSecurityOptions", BuildAuditTrailRecord(securityOptions, passwordManagement));
        }

        /// <summary>
        /// Neither EncryptPassword nor EncryptionKey is included, so the key is never written to
        /// the audit trail. For example, with password management on and values 3, 90, 5, 8, 12,
        /// the record is
        /// "FailedLoginAttemptsCount=3;PasswordAging=90;PasswordHistoryCount=5;PasswordMinLength=8;SessionDuration=12",
        /// with no trailing separator.
        /// </summary>
        private string BuildAuditTrailRecord(ISecurityOptions securityOptions, bool passwordManagement)
        {
            var sb = new StringBuilder();

            if (passwordManagement)
            {
                sb.Append("FailedLoginAttemptsCount=" + securityOptions.FailedLoginAttemptsCount.ToString(CultureInfo.InvariantCulture) + ";");
                sb.Append("PasswordAging=" + securityOptions.PasswordAging.ToString(CultureInfo.InvariantCulture) + ";");
                sb.Append("PasswordHistoryCount=" + securityOptions.PasswordHistoryCount.ToString(CultureInfo.InvariantCulture) + ";");
                sb.Append("PasswordMinLength=" + securityOptions.PasswordMinLength.ToString(CultureInfo.InvariantCulture) + ";");
            }
            sb.Append("SessionDuration=" + securityOptions.SessionDuration.ToString(CultureInfo.InvariantCulture));

            return sb.ToString();
        }
    }

	/// <summary>
	/// Represents user management proxy with audit trail.
	/// <para/>Provides all mandatory functionality to work with users
	/// with automatic audit trail of all changes.
	/// </summary>
	partial class UserManagementProxy : IUserManagement
	{
		private readonly IUserManagement _workerInstance;
		private readonly IAuditTrail _auditTrail;
		private readonly string _userName;

		/// <summary>
		/// Gets the boolean value indicating that password management functionality (actually the password change
		/// feature) is supported by this module and enabled.
		/// </summary>
		/// <exception cref="AuthenticationException">Thrown when <seealso cref="IInitialisable.Initialise"/>
		/// method was not successfully called before.</exception>
		public bool PasswordManagement
		{
			// Property reads are delegated to the worker and never produce audit entries.
			get { return _workerInstance.PasswordManagement; }
		}

		/// <summary>
		/// Gets the boolean value indicating that password validation functionality (actually
		/// validation of the password entered for log in) is supported by this module and enabled.
		/// </summary>
		/// <exception cref="AuthenticationException">Thrown when <seealso cref="IInitialisable.Initialise"/>
		/// method was not successfully called before.</exception>
		public bool PasswordValidation
		{
			get { return _workerInstance.PasswordValidation; }
		}

		/// <summary>
		/// Gets the boolean value indicating that user accounts managed by this module
		/// should also be managed as Windows accounts by Operation system facilities.
		/// </summary>
		/// <exception cref="AuthenticationException">Thrown when <seealso cref="IInitialisable.Initialise"/>
		/// method was not successfully called before.</exception>
		/// <remarks>If the isolated security mode is enabled, the levels of the non-administrative users
		/// defined in Windows are totally ignored and the level specified in accounts management (settings)
		/// is taken into account.</remarks>
		public bool OSManagedSecurity
		{
			get { return _workerInstance.OSManagedSecurity; }
		}

		/// <summary>
		/// Gets the current session ("current user") security level with respect to
		/// starting of Management Console. If the required security level is undefined,
		/// SecurityLevels.None is returned.
		/// </summary>
		/// <exception cref="AuthenticationException">Thrown when <seealso cref="IInitialisable.Initialise"/>
		/// method was not successfully called before.</exception>
		public SecurityLevels ConsoleAccess
		{
			get { return _workerInstance.ConsoleAccess; }
		}

		/// <summary>
		/// Tries to start an administration session to allow other administrator to manage users
		/// while the current one is not finished yet.
		/// <para/>Calls the worker instance's implementation of this method.
		/// </summary>
		/// <returns><value>True</value> if current session has just been established or had been active
		/// already and the additional (inside-the-same-module) administration session
		/// was started successfully.
		/// </returns>
		/// <exception cref="SecurityManagerException">
		/// Thrown if any error occurs while trying
		/// to check for management authorisation of the instance.</exception>
		/// <exception cref="AuthenticationException">Thrown when <seealso cref="IInitialisable.Initialise"/>
		/// method was not successfully called before.</exception>
		public bool TryStartEditingSession()
		{
			return _workerInstance.TryStartEditingSession();
		}

		/// <summary>
		/// Closes current administration session for all user managed within the curent module.
		/// </summary>
		/// <exception cref="AuthenticationException">Thrown when <seealso cref="IInitialisable.Initialise"/>
		/// method was not successfully called before or only when all administrators terminate
		/// its current managed sessions.</exception>
		/// <exception cref="SecurityManagerException">
		/// Thrown if any error occurs while trying
		/// to check for management authorisation of the instance.</exception>
		public void CloseSession()
		{
			_workerInstance.CloseSession();
		}

		/// <summary>
		/// Constructs a proxy instance with reference to a worker instance and audit trail instance.
		/// </summary>
		/// <param name="workerInstance">An instance of a class that implements user management.
		/// Mandatory.</param>
		/// <param name="auditTrail">An instance of a class that implements audit trail functionality.
		/// Mandatory.</param>
		/// <param name="userName">Name of user that started the current administration session. Mandatory.</param>
		public UserManagementProxy(IUserManagement workerInstance, IAuditTrail auditTrail, string userName)
		{
			// Each field is assigned right after its check. A later failing check still throws, so
			// no partly built proxy is returned.
			if (workerInstance == null)
			{
				throw new ArgumentNullException("workerInstance");
			}

			_workerInstance = workerInstance;

			if (auditTrail == null)
			{
				throw new ArgumentNullException("auditTrail");
			}

			_auditTrail = auditTrail;

			if (string.IsNullOrEmpty(userName))
			{
				throw new ArgumentException("Correct user name is required", "userName");
			}

			_userName = userName;
		}

		/// <summary>
		/// Initialises the instance to be able to manage user accounts providing it with
		/// some configuration (user authentication, settings backup and other details).
		/// </summary>
		/// <param name="config">A path to a configuration file to be used by the module.</param>
		/// <exception cref="ArgumentNullException"><paramref name="config"/> is null or
		/// or empty(blank).</exception>
		/// <exception cref="SecurityManagerException">
		/// Thrown if any error occurs while trying
		/// to open the "config" file (its content) or in the way that current instance works
		/// in such cases the details are provided internally).
		/// </exception>
		public void Initialise(string config, bool isAnonymousAllowed, string anonymousUserName = null)
		{
			// Initialisation is passed to the worker and is not audited.
			_workerInstance.Initialise(config, isAnonymousAllowed, anonymousUserName);
		}

		/// <summary>
		/// Gets all the currently defined users with its settings.
		/// </summary>
		/// <returns>Collection of <seealso cref="IUserSettings"/> objects.</returns>
		/// <exception cref="AuthenticationException">Thrown when <seealso cref="IInitialisable.Initialise"/>
		/// method was not successfully called before.</exception>
		public System.Collections.Generic.IEnumerable<IUserSettings> GetUsers()
		{
			return _workerInstance.GetUsers();
		}

		/// <summary>
		/// Gets settings of the specific user.
		/// </summary>
		/// <param name="userName">Name of the user.</param>
		/// <returns>An object that defines the user settings requested.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="userName"/> is null or
		/// or empty(blank).</exception>
		/// <exception cref="AuthenticationException">Thrown if the specified user is not registered
		/// in this instance or <seealso cref="IInitialisable.Initialise"/> method was not successfully called
		/// before.</exception>
		public IUserSettings GetOrAddUserSettings(string userName, bool addToCollection = false)
		{
			return _workerInstance.GetOrAddUserSettings(userName, addToCollection);
		}

        /// <summary>
        /// Creates a new user and sets its settings as specified in the <paramref name="settings"/> parameter.
        /// <para/>Records an audit trail entry for this operation.
        /// </summary>
        /// <param name="settings">User settings considered (mandatory).</param>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> is null.</exception>
        /// <exception cref="AuthenticationException">Thrown if the instance is not initialised
        /// before usage or the user with same name already exists.</exception>
        /// <exception cref="SecurityManagerException">
        /// Thrown if any error occurs while trying
        /// to save information about the new user into the backup file (in such cases the details are provided internally).
        /// </exception>
        public void CreateUser(IUserSettings settings)
		{
			_workerInstance.CreateUser(settings);
			// The entry is recorded only after the worker call returns. If the worker throws,
			// nothing is audited.
			_auditTrail.AddEntry(_userName, "CreateUser", BuildAuditTrailRecord(settings));
		}

        /// <summary>
        /// Updates the user's settings with the new ones specified in the <paramref name="settings"/> parameter.
        /// <para/>Records an audit trail entry for this operation.
        /// </summary>
        /// <param name="settings">User settings considered (mandatory).</param>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> is null.</exception>
        /// <exception cref="AuthenticationException">Thrown if the instance is not initialised
        /// before usage or the user with specified name does not exist.</exception>
        /// <exception cref="SecurityManagerException">
        /// Thrown if any error occurs while trying
        /// to save the new settings into the backup file (in such cases the details are provided internally).
        /// </exception>
        public void UpdateUser(string originalUserName, IUserSettings settings)
		{
			_workerInstance.UpdateUser(originalUserName, settings);
			_auditTrail.AddEntry(_userName, "UpdateUser", BuildAuditTrailRecord(settings));
		}

        /// <summary>
        /// Sets new password for a user. The password is changed only if <seealso cref="PasswordManagement"/> functionality is supported.
        /// <para/>Records an audit trail entry for this operation.
        /// </summary>
        /// <param name="userName">A name of user for whom the password in set.</param>
        /// <param name="oldPassword">Old user's password - for verification purposes.</param>
        /// <param name="newPassword">A new user's password (mandatory).</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> is null or
        /// a blank value.
        /// <para>When both the <paramref name="oldPassword"/> and <paramref name="newPassword"/>
        /// are null.</para></exception>
        /// <exception cref="AuthenticationException">Thrown if the instance is not initialised
        /// before usage or the user with specified name does not exist.
        /// <para>When the <paramref name="oldPassword"/> is specified and does not match with the one
        /// currently assigned to the user (login failed).</para>
        /// </exception>
        /// <exception cref="SecurityManagerException">
        /// Thrown if any error occurs while trying
        /// to save the new password into the backup file (in such cases the details are provided internally).
        /// </exception>
        public void SetUserPassword(string userName, string oldPassword, string newPassword)
		{
			_workerInstance.SetUserPassword(userName, oldPassword, newPassword);
			// Neither password is written to the audit trail. The entry names the acting
			// administrator (_userName) and the target account (userName).
			_auditTrail.AddEntry(_userName, "SetUserPassword", string.Format("User {0} changed password", userName));
		}

        /// <summary>
        /// Sets the enabled state for a specific user.
        /// <para/>Records an audit trail entry for this operation.
        /// </summary>
        /// <param name="userName">A name of user for whom the enabled state is set.</param>
        /// <param name="state"><value>True</value> to be set as "Enabled", otherwise "Disabled".</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> is null or
        /// a blank value.</exception>
        /// <exception cref="AuthenticationException">Thrown if the instance is not initialised
        /// before usage or the user with specified name does not exist.</exception>
        /// <exception cref="SecurityManagerException">
        /// Thrown if any error occurs while trying
        /// to save the new settings into the backup file (in such cases the details are provided internally).
        /// </exception>
        public void SetUserEnabledState(string userName, bool state)
		{
			_workerInstance.SetUserEnabledState(userName, state);
			_auditTrail.AddEntry(_userName, "SetUserEnabledState", BuildAuditTrailRecord(userName, state));
		}

        /// <summary>
        /// Sets the locked state for a specific user.
        /// <para/>Records an audit trail entry for this operation.
        /// </summary>
        /// <param name="userName">A name of user for whom the locked state is set.</param>
        /// <param name="state"><value>True</value> to be set as "Locked", otherwise "UnLocked".</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> is null or
        /// a blank value.</exception>
        /// <exception cref="AuthenticationException">Thrown if the instance is not initialised
        /// before usage or the user with specified name does not exist.</exception>
        /// <exception cref="SecurityManagerException">
        /// Thrown if any error occurs while trying
        /// to save the new settings into the backup file (in such cases the details are provided internally).
        /// </exception>
        public void SetUserLockedState(string userName, bool state)
		{
			_workerInstance.SetUserLockedState(userName, state);
			_auditTrail.AddEntry(_userName, "SetUserLockedState", BuildAuditTrailRecord(userName, state));
		}

        /// <summary>
        /// Sets the login summary of a specific user.
        /// </summary>
        /// <param name="userName">A name of user for whom the login summary will be updated.</param>
        /// <param name="message">A login summary info message.</param>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> is null or
        /// a blank value.</exception>
        /// <exception cref="AuthenticationException">Thrown if the instance is not initialised
        /// before usage or the user with specified name does not exist.</exception>
        /// <exception cref="SecurityManagerException">
        /// Thrown if any error occurs while trying
        /// to save the login summary info message into the backup file (in such cases the details are provided internally).
        /// </exception>
        public void SetUserLoginSummary(string userName, string message)
		{
			// Login summary changes are passed through without an audit entry.
			_workerInstance.SetUserLoginSummary(userName, message);
		}

        /// <summary>
        /// Booleans are lowercased, giving for example
        /// "UserName=u1;FullName=F;Enabled=true;Locked=false;Group=G;Level=" followed by the
        /// level's ToString text.
        /// </summary>
        private string BuildAuditTrailRecord(IUserSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("UserName=" + settings.UserName + ";");
			sb.Append("FullName=" + settings.FullName + ";");
			sb.Append("Enabled=" + settings.IsEnabled.ToString(CultureInfo.InvariantCulture).ToLowerInvariant() + ";");
			sb.Append("Locked=" + settings.IsLocked.ToString(CultureInfo.InvariantCulture).ToLowerInvariant() + ";");
			sb.Append("Group=" + settings.Group + ";");
			sb.Append("Level=" + settings.Level.ToString());

			return sb.ToString();
		}

		/// <summary>
		/// Enabled and locked changes share this format, for example "UserName=u1;State=true". Only
		/// the operation name passed to AddEntry tells them apart.
		/// </summary>
		private string BuildAuditTrailRecord(string userName, bool state)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("UserName=" + userName + ";");
			sb.Append("State=" + state.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());

			return sb.ToString();
		}
	}
}
