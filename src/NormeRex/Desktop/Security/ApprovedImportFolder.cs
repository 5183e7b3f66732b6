/*
 * Describes one import folder with optional impersonation credentials. Settings are read and
 * written through plain properties, and an impersonation account is built from them on request.
 * Instances are created only inside the assembly and are cloned field by field through the shared
 * copy base.
 */
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Security
{
	public class ApprovedImportFolder : CloneableConfigurationBase<ApprovedImportFolder>
    {
        private bool enabled;
        private string folder;
        private bool useImpersonation;
        private string username;
        private string password;
        private string domain;
        private LogonType logonType;

        internal ApprovedImportFolder()
		{
		}

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }
        public string Folder
        {
            get { return this.folder; }
            set { this.folder = value; }
        }
        public bool UseImpersonation
        {
            get { return this.useImpersonation; }
            set { this.useImpersonation = value; }
        }
        public string Username
        {
            get { return this.username; }
            set { this.username = value; }
        }
        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }
        public string Domain
        {
            get { return this.domain; }
            set { this.domain = value; }
        }
        public LogonType LogonType
        {
            get { return this.logonType; }
            set { this.logonType = value; }
        }
        /// <summary>
        /// Impersonation counts only when the folder is also enabled: Enabled false with
        /// UseImpersonation true still gives false.
        /// </summary>
        public bool IsImpersonated
        { 
            get { return this.Enabled ? this.UseImpersonation : false; }
        }

        /// <summary>
        /// Returns the shared ImpersonationAccount.Empty whenever IsImpersonated is false, so
        /// callers get an account object instead of null; otherwise it wraps the stored username,
        /// password, domain and logon type.
        /// </summary>
        public ImpersonationAccount GetImpersonationAccount()
        {
            if (!this.IsImpersonated)
                return ImpersonationAccount.Empty;

            return new ImpersonationAccount(this.Username, this.Password, this.Domain, this.LogonType);
        }

        /// <summary>
        /// Copies every stored field, including the password, so the target matches this instance
        /// exactly.
        /// </summary>
        protected override void CopyToPrivate(ApprovedImportFolder target)
        {
            target.Enabled = this.Enabled;
            target.Folder = this.Folder;
            target.UseImpersonation = this.UseImpersonation;
            target.Username = this.Username;
            target.Password = this.Password;
            target.Domain = this.Domain;
            target.LogonType = this.LogonType;
        }
    }
}
