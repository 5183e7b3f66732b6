namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using NormeRex.Security.Authorisation;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using Xunit;

    /// <summary> The security back-end: authorisation by group from the security configuration files. </summary>
    public class SecurityTests
    {
        private const string Groups =
            "<AuthorisationGroups>" +
            "<Group Id='g1' Name='Analysts' SigningRightsProtocol='Review' SigningRightsResults='Review,Approve'>" +
            "<Definition Id='Results'><Operation Id='Open' Value='true' /><Operation Id='Delete' Value='false' /></Definition>" +
            "</Group></AuthorisationGroups>";

        private const string Definitions =
            "<AuthorisationDefinitions><Definition Id='Results' Name='Results'>" +
            "<Operation Id='Open' Name='Open' /><Operation Id='Delete' Name='Delete' /></Definition></AuthorisationDefinitions>";

        /// <summary> Hands the configuration files to the authorisation as the program's gateway does, through XmlSerializer. </summary>
        private class FilesGateway : IConfigurationFilesGateway
        {
            public AuthorisationGroups Written;
            public string FolderPath => "";
            private static T Read<T>(string xml) => (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
            public configuration ReadSystemConfiguration() => null;
            public Users ReadUsersConfiguration() => null;
            public configuration ReadRegistryConfiguration() => null;
            public AuthorisationGroups ReadAuthorisationGroups() => Read<AuthorisationGroups>(Groups);
            public AuthorisationDefinitions ReadAuthorisationDefinitions() => Read<AuthorisationDefinitions>(Definitions);
            public ElectronicSignatureDefinitions ReadSignatureDefinitions() => Read<ElectronicSignatureDefinitions>("<ElectronicSignatureDefinitions />");
            public void WriteSystemConfiguration(configuration configuration) { }
            public void WriteUsersConfiguration(Users users) { }
            public void WriteRegistryConfiguration(configuration configuration) { }
            public void WriteAuthorisationGroups(AuthorisationGroups groups) => Written = groups;
            public void WriteAuthorisationDefinitions(AuthorisationDefinitions definitions) { }
            public void WriteSignatureDefinitions(ElectronicSignatureDefinitions definitions) { }
        }

        private static SimpleXmlAuthorisation CreateAuthorisation(FilesGateway gateway)
        {
            var container = new NormeRex.DependencyContainer();
            container.RegisterInstance<IConfigurationFilesGateway>(gateway);
            return new SimpleXmlAuthorisation(container);
        }

        [Fact]
        public void AuthorisesAnOperationByGroup()
        {
            var authorisation = CreateAuthorisation(new FilesGateway());
            authorisation.Initialise();

            Assert.True(authorisation.CanUserPerformOperation("g1", "Results", "Open"));
            Assert.False(authorisation.CanUserPerformOperation("g1", "Results", "Delete"));
            Assert.False(authorisation.CanUserPerformOperation("other", "Results", "Open"));
            Assert.True(authorisation.CanUserSignDocument("g1", "Approve", false));
            Assert.False(authorisation.CanUserSignDocument("g1", "Approve", true));
        }

        [Fact]
        public void RefusesBeforeInitialisationAndDuplicateGroupNames()
        {
            var gateway = new FilesGateway();
            var authorisation = CreateAuthorisation(gateway);
            Assert.Throws<Exception>(() => authorisation.CanUserPerformOperation("g1", "Results", "Open"));

            authorisation.Initialise();
            var template = authorisation.BuildGroupTemplate();
            template.Name = "Analysts";
            Assert.Throws<InvalidOperationException>(() => authorisation.CreateAuthorisationGroup(template));
            Assert.Null(gateway.Written);
        }
    }
}
