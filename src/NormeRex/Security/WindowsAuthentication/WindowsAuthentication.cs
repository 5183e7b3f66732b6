/*
 * Signs in the current Windows account against the application's user store without asking for a
 * password. GetUserCredentials builds credentials from the current Windows user with an empty
 * password and passes them to the validator. ValidateUserCredentials fetches the matching record
 * through the gateway, and ValidateUser rejects a missing, disabled or locked account.
 * AuthenticateUser tests a name and password by attempting an interactive impersonation, and
 * LogOut asks for confirmation, clears the logged-in user and ends the Windows session. The
 * settings overload of ValidateUser checks whether a user name fits the local or domain
 * user-management mode.
 */
namespace NormeRex.Security.WindowsAuthentication
{
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Threading.Tasks;
    using System.Windows;
    using global::Helpers;
    using NormeRex.PlugIns;
    using NormeRex.Security.Common;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.XmlAuthentication;

    public class WindowsAuthentication : SimpleXmlAuthentication
    {
        private readonly IImpersonation _impersonation;

        /// <summary>
        /// Win32 call that ends the interactive session; with uFlags 0 it requests a logoff of the
        /// current user.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ExitWindowsEx(int uFlags, int dwReason);

        public WindowsAuthentication(IDependencyContainer container)
            : base(container)
        {
            // Marks the session as Windows-based; the impersonation service resolved next is
            // needed only by AuthenticateUser.
            this.sessionMode = SessionMode.Windows;
            this._impersonation = container.Resolve<IImpersonation>();
        }

        public override bool IsSessionSupported => false;

        public override bool PasswordValidation => false;

        public override bool ExplicitAuthentication => false;

        private IImpersonation Impersonation => this._impersonation;

        /// <summary>
        /// There is no await here, so the validator's result is returned inside an already
        /// completed task.
        /// </summary>
        protected override async Task<AuthenticationResult> GetUserCredentials(AuthenticationValidator validator)
        {
            this.Log.Trace($"{this.GetType()}.{nameof(this.GetUserCredentials)}");

            var winAccount = this.Accounts.GetCurrentUser();
            var userName = Identity.GetIdentityName(winAccount.Name, winAccount.Domain, this.UserDomainName);

            this.Log.Trace($"WinAuth login: {userName}");

            // The password is empty because ValidateUserCredentials never checks a password, only
            // the stored account state.
            var credentials = new UserCredentials(userName, string.Empty, this.UserDomainName);

            return validator(credentials);
        }

        protected override AuthenticationResult ValidateUserCredentials(UserCredentials? credentials)
        {
            this.Log.Trace($"{this.GetType()}.{nameof(this.ValidateUserCredentials)}({credentials})");

            try
            {
                // Null credentials fall back to an empty identity name, and FetchUser still
                // receives the null credentials.
                var identityName = credentials?.GetIdentityName() ?? string.Empty;

                var user = this.UsersGateway.FetchUser(identityName, credentials);

                return this.ValidateUser(credentials, user);
            }
            catch (SecurityException)
            {
                // Only SecurityException is mapped to the common login error; any other exception
                // propagates to the caller.
                return AuthenticationResult.StateInvalid(credentials, this.LoginCommonErrorMessage);
            }
        }

        /// <summary>
        /// The checks run in order and the first failure wins, so an account that is both disabled
        /// and locked gets the disabled message.
        /// </summary>
        private AuthenticationResult ValidateUser(UserCredentials? credentials, UsersUser accountUser)
        {
            if (accountUser == null)
            {
                return AuthenticationResult.StateInvalid(credentials, this.LoginCommonErrorMessage);
            }

            if (!accountUser.Enabled)
            {
                return AuthenticationResult.StateInvalid(credentials, "Your account has been disabled. Please contact your system administrator.");
            }

            if (accountUser.Locked)
            {
                return AuthenticationResult.StateInvalid(credentials, "Your account is locked. Please contact your system administrator.");
            }

            return AuthenticationResult.Success(credentials);
        }

        protected override bool AuthenticateUser(UserIdentity identity, string password)
        {
            var account = new ImpersonationAccount(identity.UserName, password, identity.Domain, LogonType.Interactive);
            // The callback only returns true, so the result comes from the impersonation attempt
            // with this name and password, not from work done under it.
            var flag = this.Impersonation.Impersonate(account, () => true, false);

            return flag;
        }

        public override async Task<bool> LogOut()
        {
            // Calling LogOut while nobody is logged in throws instead of returning false.
            if (!this.IsLoggedIn)
            {
                throw new Common.Exceptions.UserNotLoggedInException();
            }

            var result = this.ShowLogoutMessage();
            // Any answer other than Yes, including closing the dialog, keeps the user logged in.
            if (result != MessageBoxResult.Yes)
            {
                return false;
            }

            // The application user is cleared before Windows is asked to log off.
            this.ClearLoggedInUser();

            // The method returns true whatever ExitWindowsEx reports.
            var success = ExitWindowsEx(0, 0);

            return true;
        }

        private MessageBoxResult ShowLogoutMessage()
        {
            return this.MessageBoxManager.Show(
                "Logging out will log out of Windows, do you want to continue?",
                "Logging out confirmation",
                MessageBoxButton.YesNo,
                MessageBoxImage.Exclamation);
        }

        /// <summary>Validates <see cref="IUserSettings" /> object.</summary>
        /// <param name="user">User to be validated.</param>
        /// <returns>The error message if validation didn't pass, or <c>null</c> if everything is fine.</returns>
        public override string ValidateUser(IUserSettings user)
        {
            var userName = user.UserName;
            if (string.IsNullOrEmpty(userName))
            {
                return CreateUserErrorUserNameRequired();
            }

            // A system administrator passes without any of the context checks below.
            if (this.UsersGateway.IsSysAdmin(userName))
            {
                return null;
            }

            // This flag only selects which error text is returned; it never decides whether
            // validation fails.
            var isUserIdValidForChange = !Str.E(user.UserId) && !UserIds.IsTempId(user.UserId);
            var winUser = new UserIdentity(user.UserName, ".");
            var isActiveDirectoryUser = WinContext.IsContextLocal(winUser.Domain);
            var isValidADUser = WinContext.AreDomainsEqual(this.UserDomainName, winUser.Domain);

            // Because && binds tighter than ||, the else branch fails when only local management
            // is enabled, or when the user's domain differs from UserDomainName. In the
            // local-context branch, the name fails only when local management is disabled.
            if (isActiveDirectoryUser)
            {
                if (!this.IsLocalUserManagement)
                {
                    return GetUserErrorWinUserIsActiveDirectory(isUserIdValidForChange);
                }
            }
            else
            {
                if (this.IsLocalUserManagement && !this.IsDomainUserManagement || !isValidADUser)
                {
                    return GetUserErrorWinUserIsActiveDirectory(isUserIdValidForChange);
                }
            }

            return null;
        }

        /// <summary>
        /// Accounts are looked up through a WindowsUsersGateway resolved from the container.
        /// </summary>
        protected override UsersGatewayBase CreateGateway()
        {
            return this.Container.Resolve<WindowsUsersGateway>();
        }

        public override void SetUserPassword(string userId, string oldPassword, string newPassword)
        {
        }

        private static string CreateUserErrorUserNameRequired()
        {
            return "User name must be specified.";
        }

        /// <summary>
        /// With a usable user id and local management on, the message names "local machine";
        /// otherwise it names the configured domain in quotes. Without a usable id, the mode-based
        /// message is used.
        /// </summary>
        private string GetUserErrorWinUserIsActiveDirectory(bool isUserIdValidForChange)
        {
            if (isUserIdValidForChange)
            {
                var securityModel = this.IsLocalUserManagement ? "local machine" : $"\"{this.UserDomainName}\" domain";

                return $"The Windows user account exists. However, it does not satisfy the required authentication context: {securityModel}.";
            }

            return this.OnErrorWinUserIsActiveDirectory();
        }

        private string OnErrorWinUserIsActiveDirectory()
        {
            // For example, with domain management on and UserDomainName "CORP", the message reads
            // "Only users from domain 'CORP' are allowed for the current security settings."
            var authenticationMode = this.IsDomainUserManagement ? $"users from domain '{this.UserDomainName}'" : "local machine users";

            return $"Only {authenticationMode} are allowed for the current security settings.";
        }
    }
}
