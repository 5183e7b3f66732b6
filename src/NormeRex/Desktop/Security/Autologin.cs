/*
 * Stores the autologin settings: a nullable enabled flag, an authorization group and a flag that
 * allows any Windows account.
 */
namespace NormeRex.Desktop.Security
{
	public class Autologin : CloneableConfigurationBase<Autologin>
    {
        /// <summary>
        /// Nullable, so an unset value (null) stays distinct from false, and CopyToPrivate carries
        /// null over unchanged.
        /// </summary>
        private bool? enabled;
        private string authorizationGroup;
        private bool anyWindowsAccount;

        internal Autologin()
		{
		}

        public bool? Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }
        public string AuthorizationGroup
        {
            get { return this.authorizationGroup; }
            set { this.authorizationGroup = value; }
        }
        public bool AnyWindowsAccount
        {
            get { return this.anyWindowsAccount; }
            set { this.anyWindowsAccount = value; }
        }

        protected override void CopyToPrivate(Autologin target)
        {
            target.Enabled = this.Enabled;
            target.AuthorizationGroup = this.AuthorizationGroup;
            target.AnyWindowsAccount = this.AnyWindowsAccount;
        }
    }
}
