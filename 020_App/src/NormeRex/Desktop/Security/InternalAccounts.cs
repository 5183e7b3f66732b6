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
        }
    }
}
