namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using AuthenticationWebService;
    using global::Common.WebServiceTypes;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.SyncService;
    using Xunit;

    /// <summary> The security back-end's services: the authentication web service called in-process, the sync
    /// service's session bookkeeping driven directly. </summary>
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

        /// <summary> The desktop IO's compression, as the app metadata container registers it (IFileCompression over the disk file system). </summary>
        [Fact]
        public void FolderIsZippedWithAPasswordAndRestored()
        {
            var files = new NormeRex.Desktop.IO.DiskFileSystem(new NormeRex.Desktop.Logging.Log());
            NormeRex.PlugIns.IO.IFileCompression compression = new NormeRex.Desktop.IO.FileCompression();
            var source = Path.Combine(folder, "config");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "Users.xml"), UsersFile);
            var archive = files.GetFile(Path.Combine(folder, "config.zip"));

            compression.Compress(files.GetFolder(source), archive, "s3cret");

            Assert.ThrowsAny<Exception>(() => compression.Decompress(archive, files.GetFolder(Path.Combine(folder, "wrong")), "guess"));
            var restored = Path.Combine(folder, "restored");
            Directory.CreateDirectory(restored);
            compression.Decompress(archive, files.GetFolder(restored), "s3cret");
            Assert.Equal(UsersFile, File.ReadAllText(Path.Combine(restored, "Users.xml")));
        }

        /// <summary> The sync service reads its controller program from the application settings when the session
        /// handles are first used: each run gets its own domain with its own settings file. </summary>
        private string RunSyncService(bool controllerExists, Func<SyncServiceRunner, string> run = null)
        {
            var controller = Path.Combine(folder, "AuthController" + Guid.NewGuid().ToString("N") + ".exe");
            if (controllerExists)
                File.WriteAllText(controller, "");
            var config = Path.Combine(folder, "SyncService.config");
            File.WriteAllText(config, "<configuration><appSettings><add key='AuthenticationControllerAssemblyName' value='" + controller + "' /></appSettings></configuration>");
            var domain = AppDomain.CreateDomain("SyncService", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                var runner = (SyncServiceRunner)domain.CreateInstanceAndUnwrap(typeof(SyncServiceRunner).Assembly.FullName, typeof(SyncServiceRunner).FullName);
                return (run ?? (r => r.Run()))(runner);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public class SyncServiceRunner : MarshalByRefObject
        {
            private class Client : IAuthenticationServiceCallback
            {
                public string Changes = "";
                public void UserStateChanged(string userName, string userId, SessionChangedState changedState) => Changes += $"{userName}/{userId}/{changedState};";
                public void UserAuthenticated(bool success) { }
            }

            public string Run()
            {
                try
                {
                    using (var session = new IdentityHandle(3, new NormeRex.Desktop.Logging.Log()))
                    {
                        // The controller reports the log-in; a client that registers later is told who is logged in
                        session.OnUserStateChanged(@"CORP\anna", "u1", SessionChangedState.LoggedInToSession).Wait();
                        var client = new Client();
                        var state = session.Register(client);
                        // The log-out reaches the registered client, and the next client finds nobody logged in
                        session.OnUserStateChanged(@"CORP\anna", "u1", SessionChangedState.LoggedOutFromSession).Wait();
                        var later = session.Register(new Client());
                        return $"{state.UserName}/{state.UserId}/{state.IsSuspended} {client.Changes} {later.UserName ?? "nobody"}";
                    }
                }
                catch (TypeInitializationException e)
                {
                    return e.InnerException.GetType().Name + ": " + e.InnerException.Message;
                }
            }

            private class Controller : IAuthenticationControlCallback
            {
                public string Requests = "";
                public void ControlRequested(ControlHandle handle) { }
                public void AuthenticationRequested(string userName, string password) => Requests += userName;
                public void MessageReceived(string message) { }
                public void DialogToFrontRequested() { }
            }

            public string Authenticate()
            {
                using (var session = new IdentityHandle(3, new NormeRex.Desktop.Logging.Log()))
                {
                    // The registered controller gets the credentials, and the call completes
                    var controller = new Controller();
                    session.Register(controller);
                    var done = session.Authenticate("anna", "secret").Wait(5000);
                    return $"{done} {controller.Requests}";
                }
            }
        }

        [Fact]
        public void SyncServiceTellsEachSessionClientWhoIsLoggedIn()
        {
            Assert.Equal(@"CORP\anna/u1/False CORP\anna/u1/LoggedOutFromSession; nobody", RunSyncService(true));
        }

        [Fact]
        public void SyncServiceHandsCredentialsToTheControllerAndCompletes()
        {
            Assert.Equal("True anna", RunSyncService(true, runner => runner.Authenticate()));
        }

        [Fact]
        public void SyncServiceRefusesAMissingControllerProgram()
        {
            Assert.Equal("FaultException: Authentication Controller assembly is invalid.", RunSyncService(false));
        }
    }
}
