/*
 * Holds the session duration and two flags that say when user lists are refreshed, and supplies a
 * default set of values.
 */
namespace NormeRex.Desktop.Security
{
	public class AuthenticationOptions : CloneableConfigurationBase<AuthenticationOptions>
    {
        private int sessionDuration;
        private bool refreshUsersOnAppLaunch;
        private bool refreshUsersOnSMLaunch;

        internal AuthenticationOptions()
		{
		}

        public int SessionDuration
        {
            get { return this.sessionDuration; }
            set { this.sessionDuration = value; }
        }
        public bool RefreshUsersOnAppLaunch
        {
            get { return this.refreshUsersOnAppLaunch; }
            set { this.refreshUsersOnAppLaunch = value; }
        }
        public bool RefreshUsersOnSMLaunch
        {
            get { return this.refreshUsersOnSMLaunch; }
            set { this.refreshUsersOnSMLaunch = value; }
        }

        /// <summary>
        /// Each access builds a new instance, so callers can change it without touching other
        /// copies; SessionDuration is 300 and both refresh flags stay false.
        /// </summary>
        public static AuthenticationOptions Default => new AuthenticationOptions 
        { 
            SessionDuration = 300,
        };
        protected override void CopyToPrivate(AuthenticationOptions target)
        {
            target.SessionDuration = this.SessionDuration;
            target.RefreshUsersOnAppLaunch = this.RefreshUsersOnAppLaunch;
            target.RefreshUsersOnSMLaunch = this.RefreshUsersOnSMLaunch;
        }
    }
}
