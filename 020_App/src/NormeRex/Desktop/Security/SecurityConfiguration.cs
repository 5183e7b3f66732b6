using NormeRex.PlugIns;

namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// The desktop's security configuration: whether Enhanced Security is on, the protected assay data
    /// folder, the approved import folder and the internal accounts. A new configuration has security
    /// off, the user's default data folder and no approved import folder.
    /// </summary>
    public class SecurityConfiguration : CloneableConfigurationBase<SecurityConfiguration>
    {
        private readonly AssayDataFolder dataFolder = new AssayDataFolder { Path = EnhancedSecuritySettings.DefaultUsersDataFolder };
        private readonly ApprovedImportFolder approvedImport = new ApprovedImportFolder();
        private readonly InternalAccounts internalAccounts = new InternalAccounts();

        public bool Enable { get; set; }

        public AssayDataFolder DataFolder
        {
            get { return this.dataFolder; }
        }

        public ApprovedImportFolder ApprovedImport
        {
            get { return this.approvedImport; }
        }

        public InternalAccounts InternalAccounts
        {
            get { return this.internalAccounts; }
        }

        /// <summary>
        /// The account the protected data folder is written under: its custom credentials when given,
        /// else the internal assay data account; an unprotected folder is written as the user.
        /// </summary>
        public ImpersonationAccount GetDataFolderImpersonationAccount()
        {
            if (this.DataFolder.HasCustomCredentials)
                return this.DataFolder.CreateImpersonationAccount();

            if (this.DataFolder.IsProtected)
                return new ImpersonationAccount(this.InternalAccounts.DataAccountUsername, this.InternalAccounts.DataAccountPassword);

            return ImpersonationAccount.Empty;
        }

        protected override void CopyToPrivate(SecurityConfiguration target)
        {
            target.Enable = this.Enable;
            this.DataFolder.CopyTo(target.DataFolder);
            this.ApprovedImport.CopyTo(target.ApprovedImport);
            this.InternalAccounts.CopyTo(target.InternalAccounts);
        }
    }
}
