namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Logging;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using UserManagementLibrary.Transactions;
    using XmlAuthenticationLibrary;
    using Xunit;
    using Auth = NormeRex.PlugIns.Interfaces.Security;

    /// <summary> The security programs: user management (264's transactions over 269's XML users). </summary>
    public class SecurityProgramsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "NormeRexSecurityPrograms" + Guid.NewGuid().ToString("N"));
        private readonly DependencyContainer container = new DependencyContainer();

        private const string UsersFile =
            "<Users>" +
            "<User UserName='admin' Password='secret' Enabled='true' Group='g1' Level='SystemAdministrator' />" +
            "<User UserName='anna' Password='secret' Enabled='true' Group='g1' Level='User' />" +
            "</Users>";

        public SecurityProgramsTests()
        {
            Directory.CreateDirectory(folder);
            container.RegisterSingleton<ILog, Log>();
            container.RegisterSingleton<IPlugInFactory, NormeRex.Factory.PlugInFactory>();
            container.RegisterInstance<IProtectedFolder>(ProtectedFolder.Create(null));
        }

        public void Dispose()
        {
            container.Dispose();
            Directory.Delete(folder, true);
        }

        private Auth.IUserManagement LoadUsers(string config)
        {
            var users = (Auth.IUserManagement)container.Resolve<IPlugInFactory>().CreatePlugIn<Auth.IAuthentication>("NormeRex", "XmlAuthenticationLibrary.SimpleXmlAuthentication");
            users.Initialise(config, false);
            return users;
        }

        /// <summary> The console's staged changes: add, modify, disable and lock reach the XML users only on commit. </summary>
        [Fact]
        public void UserChangesAreStagedAndCommittedToTheXmlUsers()
        {
            var config = Path.Combine(folder, "Users.xml");
            File.WriteAllText(config, UsersFile);
            var store = LoadUsers(config);
            var transaction = new TransactionUserManagement(store, users => null);

            transaction.CreateUser(new EditableUserSettings { UserName = "bert", FullName = "Bert", Password = "pw1", IsEnabled = true, Group = "g1", Level = Auth.UserLevel.User, PasswordHistory = new string[0] });
            var anna = new EditableUserSettings(transaction.GetOrAddUserSettings("anna")) { FullName = "Anna Berg" };
            transaction.UpdateUser("anna", anna);
            transaction.SetUserEnabledState("bert", false);
            transaction.SetUserLockedState("anna", true);

            Assert.Null(store.GetOrAddUserSettings("bert"));
            Assert.Equal("Anna Berg", transaction.GetOrAddUserSettings("ANNA").FullName);
            Assert.Null(transaction.ValidateCollection());

            transaction.CommitChanges();

            Assert.False(store.GetOrAddUserSettings("bert").IsEnabled);
            Assert.True(store.GetOrAddUserSettings("anna").IsLocked);
            var reloaded = LoadUsers(config);
            Assert.Equal("Anna Berg", reloaded.GetOrAddUserSettings("anna").FullName);
            Assert.Equal("pw1", reloaded.GetOrAddUserSettings("bert").Password);
            Assert.False(reloaded.GetOrAddUserSettings("bert").IsEnabled);
        }

        [Fact]
        public void UserTransactionRefusesATakenNameAndResetDropsStagedChanges()
        {
            var config = Path.Combine(folder, "Users.xml");
            File.WriteAllText(config, UsersFile);
            var store = LoadUsers(config);
            var transaction = new TransactionUserManagement(store, users => users.Count(u => !u.IsEnabled) > 0 ? "A disabled user" : null);

            Assert.Throws<InvalidOperationException>(() => transaction.CreateUser(new EditableUserSettings { UserName = "Anna", PasswordHistory = new string[0] }));
            transaction.SetUserEnabledState("anna", false);
            Assert.Equal("A disabled user", transaction.ValidateCollection());

            transaction.ResetChanges();
            transaction.CommitChanges();

            Assert.True(transaction.GetOrAddUserSettings("anna").IsEnabled);
            Assert.True(store.GetOrAddUserSettings("anna").IsEnabled);
            Assert.Null(transaction.ValidateCollection());
        }
    }
}
