/*
 * Gives a fixed in-memory version of the security manager client interface. Security starts
 * enabled, login always succeeds as user Test1, every permission check passes and audit entries
 * are dropped. The readonly fields get no values in this class part, so their properties return
 * defaults (null or false) unless a constructor sets them.
 */
using System;

namespace CastHelpers {

    internal partial class StubSecurityManagerClient : NormeRex.Desktop.Security.ISecurityManagerClient, IDisposable {
        /// <summary>
        /// Backing values for the read-only properties. They are readonly, so only a constructor
        /// can set them.
        /// </summary>
        private readonly System.Nullable<NormeRex.PlugIns.Interfaces.Security.UserLevel> _userType;
        private bool _isLoggedIn;
        private string _loggedInUserName;
        private readonly string _loggedInUserDetails;
        private readonly string _loggedInUserFullName;
        private readonly string _lastLoggedIn;
        private readonly bool _passwordManagement;
        private readonly string _authenticationClass;
        private readonly bool _isLicensed;
        private readonly string _authorizationGroup;
        private readonly bool _osManagedSecurity;
        private readonly bool _isLoggedInAnonymous;
        private readonly bool _isAnonymousAllowed;
        private readonly bool _isSessionSupported;
        private readonly NormeRex.Desktop.Security.ISecureFileDialog _secureFileDialog;
        /// <summary>
        /// Starts true, so a client of this type passes Main's enabled check unless IsEnabled is
        /// set to false.
        /// </summary>
        private bool _isEnabled = true;

        public bool IsEnabled {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public NormeRex.PlugIns.Interfaces.Security.UserLevel? UserType {
            get { return _userType; }
        }

        public bool IsLoggedIn {
            get { return _isLoggedIn; }
            private set { _isLoggedIn = value; }
        }

        public string LoggedInUserName {
            get { return _loggedInUserName; }
            private set { _loggedInUserName = value; }
        }

        public string LoggedInUserDetails { get { return _loggedInUserDetails; }}

        public string LoggedInUserFullName { get { return _loggedInUserFullName; } }

        public string LastLoggedIn { get { return _lastLoggedIn; } }
        public bool PasswordManagement { get { return _passwordManagement; } }
        public string AuthenticationClass { get { return _authenticationClass; } }
        public bool IsLicensed { get { return _isLicensed; } }
        public string AuthorizationGroup { get { return _authorizationGroup; } }
        public bool OSManagedSecurity { get { return _osManagedSecurity; } }
        public bool IsLoggedInAnonymous { get { return _isLoggedInAnonymous; } }
        public bool IsAnonymousAllowed { get { return _isAnonymousAllowed; } }
        public bool IsSessionSupported { get { return _isSessionSupported; } }
        public NormeRex.Desktop.Security.ISecureFileDialog SecureFileDialog { get { return _secureFileDialog;} }

        /// <summary>
        /// Declared to satisfy the interface; nothing here raises it, not even LogOut.
        /// </summary>
        public event Action<string> UserLoggedOut;

        /// <summary>
        /// Ignores anonymousLogin, always records a fixed user as logged in and reports success.
        /// </summary>
        public bool LogIn(bool anonymousLogin = false) {
            _isLoggedIn = true;
            _loggedInUserName = "Test1";
            return true;
        }

        /// <summary>
        /// Resets the name to an empty string, not null.
        /// </summary>
        public void LogOut() {
            _loggedInUserName = string.Empty;
            _isLoggedIn = false;
        }

        /// <summary>
        /// Audit entries are discarded.
        /// </summary>
        public void AddAuditTrailEntryOperation(string type, string description) {
        }

        /// <summary>
        /// Grants every definition and operation pair, whatever flags are passed.
        /// </summary>
        public bool CanPerformOperation(string definition, string operation, bool addToAuditTrail = false, bool showNotifications = false) {
            return true;
        }
    }

}
