using NormeRex.Security.Data.Models;

namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// The security manager's own files carried by the configuration (the system configuration, the users,
    /// the authorisation groups and definitions, the electronic signature definitions); IgnoreData has them
    /// replaced by the embedded defaults when the configuration is written.
    /// </summary>
    public class ImportedDataModels : CloneableConfigurationBase<ImportedDataModels>
    {
        private bool ignoreData;
        private configuration systemConfiguration;
        private Users users;
        private AuthorisationGroups authorisationGroups;
        private AuthorisationDefinitions authorisationDefinitions;
        private ElectronicSignatureDefinitions electronicSignatureDefinitions;

        public bool IgnoreData
        {
            get { return this.ignoreData; }
            set { this.ignoreData = value; }
        }

        public configuration SystemConfiguration
        {
            get { return this.systemConfiguration; }
            set { this.systemConfiguration = value; }
        }

        public Users Users
        {
            get { return this.users; }
            set { this.users = value; }
        }

        public AuthorisationGroups AuthorisationGroups
        {
            get { return this.authorisationGroups; }
            set { this.authorisationGroups = value; }
        }

        public AuthorisationDefinitions AuthorisationDefinitions
        {
            get { return this.authorisationDefinitions; }
            set { this.authorisationDefinitions = value; }
        }

        public ElectronicSignatureDefinitions ElectronicSignatureDefinitions
        {
            get { return this.electronicSignatureDefinitions; }
            set { this.electronicSignatureDefinitions = value; }
        }

        protected override void CopyToPrivate(ImportedDataModels target)
        {
            target.IgnoreData = this.IgnoreData;
            target.SystemConfiguration = this.SystemConfiguration;
            target.Users = this.Users;
            target.AuthorisationGroups = this.AuthorisationGroups;
            target.AuthorisationDefinitions = this.AuthorisationDefinitions;
            target.ElectronicSignatureDefinitions = this.ElectronicSignatureDefinitions;
        }
    }
}
