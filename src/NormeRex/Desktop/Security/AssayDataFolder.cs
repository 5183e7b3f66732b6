/*
 * Describes the assay data folder: its path, a protection flag and optional custom credentials
 * with their logon type. A path equal to the literal marker is treated as the user default. An
 * impersonation account can be built from the stored credentials, and clones copy every field.
 */
using NormeRex.PlugIns;
using NormeRex.Security.Data.Helpers;

namespace NormeRex.Desktop.Security
{
	public class AssayDataFolder : CloneableConfigurationBase<AssayDataFolder>
    {
        private string path;
        private bool isProtected;
        private bool useCustomCredentials;
        private string username;
        private string password;
        private string domain;
        private LogonType logonType;

        internal AssayDataFolder()
		{
		}

        public string Path
        {
            get { return this.path; }
            set { this.path = value; }
        }
        public bool IsProtected
        {
            get { return this.isProtected; }
            set { this.isProtected = value; }
        }
        public bool UseCustomCredentials
        {
            get { return this.useCustomCredentials; }
            set { this.useCustomCredentials = value; }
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
        /// True only when UseCustomCredentials is set and E() returns false for Username; with the
        /// flag off, the username is never examined.
        /// </summary>
        public bool HasCustomCredentials
        {
            get { return this.UseCustomCredentials ? !this.Username.E() : false; }
        }

        /// <summary>
        /// Compares Path with the literal marker through Str.Cmpi instead of with ==.
        /// </summary>
        public bool IsUserDefault()
		{
			return Str.Cmpi(this.Path, "<UserDefault>");
		}
        /// <summary>
        /// Builds the account from the stored fields without checking UseCustomCredentials or
        /// HasCustomCredentials, so callers must decide beforehand whether the credentials apply.
        /// </summary>
        internal ImpersonationAccount CreateImpersonationAccount()
        {
            return new ImpersonationAccount(this.Username, this.Password, this.Domain, this.LogonType);
        }

        protected override void CopyToPrivate(AssayDataFolder target)
        {
            target.Path = this.Path;
            target.IsProtected = this.IsProtected;
            target.UseCustomCredentials = this.UseCustomCredentials;
            target.Username = this.Username;
            target.Password = this.Password;
            target.Domain = this.Domain;
            target.LogonType = this.LogonType;
        }
    }
}
