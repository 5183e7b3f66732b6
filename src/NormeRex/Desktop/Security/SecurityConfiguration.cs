using NormeRex.PlugIns;

namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// The desktop's security configuration: whether Enhanced Security is on, its administrators, the
    /// authentication and autologin, the protected assay data folder, the approved import folder, data
    /// certification, report protection, electronic signatures and the internal accounts. A new
    /// configuration has security off, the user's default data folder and no approved import folder.
    /// </summary>
    public class SecurityConfiguration : CloneableConfigurationBase<SecurityConfiguration>
    {
        private readonly AssayDataFolder dataFolder = new AssayDataFolder { Path = EnhancedSecuritySettings.DefaultUsersDataFolder };
        private readonly ApprovedImportFolder approvedImport = new ApprovedImportFolder();
        private readonly InternalAccounts internalAccounts = new InternalAccounts();
        private readonly Administrators administrators = new Administrators();
        private readonly Authentication authentication = new Authentication();
        private readonly Autologin autologin = new Autologin();
        private readonly DataCertification dataCertification = new DataCertification();
        private readonly ReportProtection reportProtection = new ReportProtection();
        private readonly ElectronicSignatures signatures = new ElectronicSignatures();
        private readonly Logs logs = new Logs();
        private readonly ImportedDataModels extended = new ImportedDataModels();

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

        public Administrators Administrators
        {
            get { return this.administrators; }
        }

        public Authentication Authentication
        {
            get { return this.authentication; }
        }

        public Autologin Autologin
        {
            get { return this.autologin; }
        }

        public DataCertification DataCertification
        {
            get { return this.dataCertification; }
        }

        public ReportProtection ReportProtection
        {
            get { return this.reportProtection; }
        }

        public ElectronicSignatures Signatures
        {
            get { return this.signatures; }
        }

        public Logs Logs
        {
            get { return this.logs; }
        }

        public ImportedDataModels Extended
        {
            get { return this.extended; }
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
            this.Administrators.CopyTo(target.Administrators);
            this.Authentication.CopyTo(target.Authentication);
            this.Autologin.CopyTo(target.Autologin);
            this.DataCertification.CopyTo(target.DataCertification);
            this.ReportProtection.CopyTo(target.ReportProtection);
            this.Signatures.CopyTo(target.Signatures);
            this.Logs.CopyTo(target.Logs);
            this.Extended.CopyTo(target.Extended);
            this.Options.CopyTo(target.Options);
        }

        /// <summary> The session and user-refresh options of the log-in. </summary>
        public AuthenticationOptions Options { get; } = AuthenticationOptions.Default;

        /// <summary> The internal account the security manager's protected folder is written under. </summary>
        public ImpersonationAccount GetManagerFolderImpersonationAccount()
        {
            return new ImpersonationAccount(this.InternalAccounts.ManagerAccountUsername, this.InternalAccounts.ManagerAccountPassword);
        }

        /// <summary> On disabling: true removes the security manager folder and the stored settings, false keeps them. </summary>
        public bool DeleteExistingDataOnDisable { get; set; }
    }
}
