namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using AuthenticationWebService;
    using global::Common.WebServiceTypes;
    using Xunit;

    /// <summary> The security back-end's services: the authentication web service (126) called in-process. </summary>
    public class SecurityBackEndTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "NormeRexSecurityBackEnd" + Guid.NewGuid().ToString("N"));

        public SecurityBackEndTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private const string UsersFile =
            "<Users>" +
            "<User UserName='anna' Password='secret' Enabled='true' Group='g1' Level='User' />" +
            "<User UserName='bert' Password='secret' Enabled='false' Group='g1' Level='User' />" +
            "</Users>";

        private XmlLoginAuthenticationService CreateWebService()
        {
            var config = Path.Combine(folder, "Users.xml");
            File.WriteAllText(config, UsersFile);
            var service = new XmlLoginAuthenticationService();
            service.Initialise(config);
            return service;
        }

        [Fact]
        public void WebServiceLogsInWithTheUsersFileAndRefusesASecondLogIn()
        {
            var service = CreateWebService();

            Assert.Equal("LogIn attempt failed.", service.LogInUser("anna", "wrong"));
            Assert.Equal("LogIn attempt failed.", service.LogInUser("bert", "secret"));
            Assert.Null(service.LogInUser("Anna", "secret"));
            Assert.Equal("anna", service.GetLoggedInUserName());

            var fault = Assert.Throws<FaultException<AuthenticationExceptionDetails>>(() => service.LogInUser("anna", "secret"));
            Assert.Equal(ExceptionType.UserAlreadyLoggedIn, fault.Detail.Type);

            service.LogOut();
            Assert.Null(service.GetLoggedInUserName());
        }

        [Fact]
        public void WebServiceLetsOneClientEditTheUsersAtATime()
        {
            var service = CreateWebService();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();

            Assert.True(service.TryGetEditingRights(first));
            Assert.False(service.TryGetEditingRights(second));
            Assert.Throws<FaultException<AuthenticationExceptionDetails>>(() => service.SetUserLockedState(second, "anna", true));

            service.SetUserLockedState(first, "anna", true);
            Assert.True(service.GetUserSettings("anna").IsLocked);

            service.CloseSession(first);
            Assert.True(service.TryGetEditingRights(second));
        }
    }
}
