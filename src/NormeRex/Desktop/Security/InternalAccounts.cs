namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// The local account the protected assay data folder is written under; its password is
    /// replaced by the one kept in the registry when the configuration is read.
    /// </summary>
    public class InternalAccounts : CloneableConfigurationBase<InternalAccounts>
    {
        private string dataAccountUsername = EnhancedSecuritySettings.AccountAssayDataUserName;
        private string dataAccountPassword = EnhancedSecuritySettings.AccountAssayDataPassword;
        private string managerAccountUsername = EnhancedSecuritySettings.AccountSecurityDataUserName;
        private string managerAccountPassword = EnhancedSecuritySettings.AccountSecurityDataPassword;

        public string DataAccountUsername
        {
            get { return this.dataAccountUsername; }
            set { this.dataAccountUsername = value; }
        }

        public string DataAccountPassword
        {
            get { return this.dataAccountPassword; }
            set { this.dataAccountPassword = value; }
        }

        protected override void CopyToPrivate(InternalAccounts target)
        {
            target.DataAccountUsername = this.DataAccountUsername;
            target.DataAccountPassword = this.DataAccountPassword;
            target.ManagerAccountUsername = this.ManagerAccountUsername;
            target.ManagerAccountPassword = this.ManagerAccountPassword;
        }

        /// <summary> The local account the security manager's folder is written under. </summary>
        public string ManagerAccountUsername
        {
            get { return this.managerAccountUsername; }
            set { this.managerAccountUsername = value; }
        }

        public string ManagerAccountPassword
        {
            get { return this.managerAccountPassword; }
            set { this.managerAccountPassword = value; }
        }

        /// <summary> True while the data account's password is the built-in one (none was kept in the registry). </summary>
        public bool IsDataAccountPasswordDefault
        {
            get { return this.DataAccountPassword == EnhancedSecuritySettings.AccountAssayDataPassword; }
        }

        public bool IsManagerAccountPasswordDefault
        {
            get { return this.ManagerAccountPassword == EnhancedSecuritySettings.AccountSecurityDataPassword; }
        }

        /// <summary> The local group the internal accounts are members of. </summary>
        public string GroupName { get; set; } = EnhancedSecuritySettings.GroupNormeRexInternalSecurityUsers;
    }
}
