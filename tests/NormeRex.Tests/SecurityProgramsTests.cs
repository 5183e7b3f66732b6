namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NormeRex.Desktop.Impersonation;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Logging;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Desktop.Security.ConfigurationSummary.ViewModels;
    using NormeRex.Security.Common.Filtering;
    using NormeRex.Security.Common.UI.ViewModels;
    using NormeRex.Security.UserManagement.Transactions;
    using UserManagementLibrary.Transactions;
    using XmlAuthenticationLibrary;
    using Xunit;
    using Auth = NormeRex.PlugIns.Interfaces.Security;

    /// <summary> The security programs: user management (UserManagementLibrary's transactions over XmlAuthenticationLibrary's XML users), the protected file operations and shell entries of the context menu's secure delete and duplicate. </summary>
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
        // --- Groups and rights (the user management console's staged group changes) ---

        private class Op : Auth.AuthorisationOperation
        {
            public Op(string id, bool value) : base(id, id, id, value) { }
            public override Auth.AuthorisationOperation DeepClone() => new Op(Id, Value);
        }

        private class Definition : Auth.AuthorisationDefinition
        {
            public Definition(string id, IEnumerable<Auth.AuthorisationOperation> operations) : base(id, id, operations) { }
            public override Auth.AuthorisationDefinition DeepClone() => new Definition(Id, Operations.Select(o => o.DeepClone()).ToList());
        }

        private class Group : Auth.AuthorisationGroup
        {
            public Group(string id, string name, params Auth.AuthorisationDefinition[] definitions) : base(id, name, "", definitions) { }
            public override Auth.AuthorisationGroup DeepClone() => new Group(Id, Name, Definitions.Select(d => d.DeepClone()).ToArray());
        }

        /// <summary> An authorisation module's stored groups (no module of the plug-in contracts stands in the repo). </summary>
        private class GroupStore : Auth.IAuthorisation
        {
            public readonly List<Auth.AuthorisationGroup> Groups = new List<Auth.AuthorisationGroup>();
            public void Initialise(string groupsConfig, string definitionsConfig) { }
            public bool CanUserPerformOperation(string userGroupId, string definition, string operation) => throw new NotSupportedException();
            public IEnumerable<Auth.AuthorisationGroupTitle> GetAvailableAuthorisationGroups() => Groups.Select(g => new Auth.AuthorisationGroupTitle(g.Id, g.Name, g.Description)).ToList();
            public Auth.AuthorisationGroup GetAuthorisationGroupDetails(string groupId) => Groups.Single(g => g.Id == groupId).DeepClone();
            public Auth.AuthorisationGroup BuildGroupTemplate() => new Group(Guid.NewGuid().ToString("N"), "", new Definition("Results", new[] { new Op("Delete", false) }));
            public void CreateAuthorisationGroup(Auth.AuthorisationGroup group) => Groups.Add(group);
            public void UpdateAuthorisationGroup(Auth.AuthorisationGroup group) => Groups[Groups.FindIndex(g => g.Id == group.Id)] = group;
            public void RemoveAuthorisationGroup(string groupName) => Groups.RemoveAll(g => g.Name == groupName);
        }

        /// <summary> Adding a group, granting it a right and removing another reach the module only on commit, in order. </summary>
        [Fact]
        public void GroupChangesAreStagedAndCommittedInOrder()
        {
            var store = new GroupStore();
            store.Groups.Add(new Group("g1", "Analysts", new Definition("Results", new[] { new Op("Delete", false) })));
            var groups = new TransactionGroupManagement(store, g => null);

            var reviewers = groups.BuildGroupTemplate();
            reviewers.Name = "Reviewers";
            groups.CreateAuthorisationGroup(reviewers);
            var granted = groups.GetAuthorisationGroupDetails(reviewers.Id).DeepClone();
            granted.Definitions.Single().Operations.Single().Value = true;
            groups.UpdateAuthorisationGroup(granted);
            groups.RemoveAuthorisationGroup("Analysts");

            Assert.True(groups.CanUserPerformOperation(reviewers.Id, "Results", "Delete"));
            Assert.Equal(new[] { "Analysts" }, store.Groups.Select(g => g.Name));

            groups.Commit();

            Assert.True(groups.Changed);
            Assert.Equal(new[] { "Reviewers" }, store.Groups.Select(g => g.Name));
            Assert.True(store.Groups.Single().Definitions.Single().Operations.Single().Value);
        }

        [Fact]
        public void GroupNamesMustBeGivenFreeAndNotReserved()
        {
            var store = new GroupStore();
            store.Groups.Add(new Group("g1", "Analysts"));
            var groups = new TransactionGroupManagement(store, g => g.Count() > 1 ? "Too many groups" : null);

            Assert.Throws<InvalidOperationException>(() => groups.CreateAuthorisationGroup(new Group("g2", "")));
            Assert.Throws<InvalidOperationException>(() => groups.CreateAuthorisationGroup(new Group("g2", "Analysts")));
            Assert.Throws<InvalidOperationException>(() => groups.CreateAuthorisationGroup(new Group("g2", "None")));
            groups.UpdateAuthorisationGroup(new Group("g1", "Analysts"));
            groups.CreateAuthorisationGroup(new Group("g2", "Reviewers"));
            Assert.Equal("Too many groups", groups.Validate());

            groups.Reset();
            groups.Commit();

            Assert.False(groups.Changed);
            Assert.Null(groups.Validate());
            Assert.Single(store.Groups);
        }

        // --- Configuration summary ---

        private static string[] Summary(SecurityConfiguration configuration) =>
            new ConfigurationSummaryMainViewModel(configuration).ConfigurationSummary
                .Select(l => l.Key.Trim(' ', '\u2022') + (l.IsHeader ? "" : "=" + l.Value)).ToArray();

        /// <summary> The summary of a configuration with security on, in the program's section order. </summary>
        [Fact]
        public void ConfigurationSummaryListsTheSecuritySettings()
        {
            var configuration = new SecurityConfiguration { Enable = true };
            configuration.Administrators.Primary = "lab@CORP";
            configuration.Authentication.Method = AuthenticationMethod.MAD;
            configuration.Authentication.Context = AuthenticationContext.Local | AuthenticationContext.Domain;
            configuration.Authentication.DomainName = "CORP";
            configuration.Authentication.RoutineAccount = "LabUser";
            configuration.Authentication.Group = "NormeRexDesktopUsers";
            configuration.Autologin.Enabled = true;
            configuration.Autologin.AuthorizationGroup = "Operators";
            configuration.ApprovedImport.Enabled = true;
            configuration.ApprovedImport.Folder = @"D:\Import";
            configuration.DataCertification.Method = NormeRex.PlugIns.Interfaces.DataCertificationMethod.SHA256;
            configuration.ReportProtection.Enabled = true;
            configuration.ReportProtection.WordProtectReportElementsOnly = true;

            Assert.Equal(new[]
            {
                "Enhanced Security", "Enabled:=Yes",
                "Administrator:=CORP\\lab",
                "Authentication", "Method:=NormeRex Desktop Log In", "Context:=", "Local Machine:=Yes", "Domain:=CORP",
                "Windows Log In Account:=LabUser", "User Group:=NormeRexDesktopUsers",
                "Autologin Account", "Enabled:=Yes", "Group:=Operators",
                "Approved Import Folder", "Enabled:=Yes", "Path:=D:\\Import", "Import impersonation:=No",
                "Data Certification", "Method:=SHA256 Hash",
                "Word/Excel Report Protection", "Enabled:=Yes", "Word Protection:=Only Results",
                "Electronic Signatures", "Enabled:=No",
            }, Summary(configuration));
        }

        [Fact]
        public void ConfigurationSummaryOfWindowsLogInShowsTheDataFolderAndOfSecurityOffOnlyThatItIsOff()
        {
            var configuration = new SecurityConfiguration { Enable = true };
            configuration.Authentication.Method = AuthenticationMethod.Windows;
            configuration.DataFolder.Path = @"D:\Data";
            configuration.DataFolder.IsProtected = true;

            var lines = Summary(configuration);

            Assert.Equal(new[] { "Method:=Windows Log In", "Context:=", "Local Machine Users:=No" }, lines.Skip(3).Take(3));
            Assert.Equal(new[] { "Assay Data Folder", "Path:=D:\\Data", "Secure File Protection:=Yes", "Approved Import Folder" }, lines.Skip(6).Take(4));
            Assert.DoesNotContain("Autologin Account", lines);
            Assert.Equal(new[] { "Enhanced Security", "Enabled:=No" }, Summary(new SecurityConfiguration()));
        }

        // --- Log filters: the user list of the audit trail and login log views ---

        private class Record : IFilterableItem
        {
            public Record(string userId, string userName) { UserId = userId; UserName = userName; }
            public DateTime TimeStamp => new DateTime(2026, 1, 1);
            public string UserId { get; }
            public string UserName { get; }
            public string Content => "";
            public string FormattedTimeStamp => "";
            public string Type => "";
        }

        /// <summary> The security module's users, by id. </summary>
        private class DirectoryUsers : IUserManagement
        {
            public bool PasswordValidation => false;
            public bool ExplicitAuthentication => true;
            public bool CanCreateUsers => false;
            public string UserDomainName => null;
            public string AnonymousUserName => null;
            public SecurityLevels ConsoleAccess => default(SecurityLevels);
            public void Init(UserManagementSettings settings) { }
            public void ReloadData(bool authenticate = false, Action<DataLoadSummary> onReloaded = null) { }
            public void ReadConfig() { }
            public IEnumerable<IUserSettings> GetUsers() => throw new NotSupportedException();
            public IUserSettings GetUserSettings(string userId) => userId == "u1" ? new UserSettings { UserName = "anna" } : null;
            public ISecurityIdentity FindSystemIdentity(string identityName) => null;
            public string ValidateUser(IUserSettings user) => null;
            public void AddUser(IUserSettings settings) { }
            public void RenameUser(string oldName, IUserSettings settings) { }
            public void UpdateUser(string userId, IUserSettings updatedSettings) { }
            public void SetUserPassword(string userId, string oldPassword, string newPassword) { }
            public void SetUserEnabledState(string userId, bool state) { }
            public void SetUserLockedState(string userId, bool state) { }
            public void SetUserLoginSummary(string userId, string message) { }
        }

        /// <summary> Users are listed by id with their current name, unknown ids as unresolved with the names logged, and
        /// entries without id by name unless that user is listed already. </summary>
        [Fact]
        public void LogFilterListsTheLoggedUsersByIdThenByName()
        {
            var filter = new FilterOptionsViewModel<Record>(new DirectoryUsers());

            filter.Initialize(new[]
            {
                new Record("u1", "anna.old"), new Record("u1", "anna"), new Record("u2", "bob"), new Record("u2", "Bob"),
                new Record(null, "carl"), new Record("", "ANNA"),
            }).Wait();

            Assert.Equal(new[] { "anna", "carl", "Unresolved (bob)" }, filter.Users.Select(u => u.UserName));
            Assert.Equal(new[] { "u1", null, "u2" }, filter.Users.Select(u => u.UserId));
            Assert.False(filter.HasActiveConstraints);
            filter.SelectedUserIndex = 2;
            filter.IsUserFilterEnabled = true;
            Assert.Equal("u2", filter.SelectedUser.UserId);
            Assert.True(filter.HasActiveConstraints);
        }

        /// <summary> A user listed by name only stays selected when the log is loaded again. </summary>
        [Fact]
        public void LogFilterKeepsTheSelectedNameOnlyUserOnReload()
        {
            var filter = new FilterOptionsViewModel<Record>(new DirectoryUsers());
            var records = new[] { new Record("u1", "anna"), new Record(null, "bert"), new Record(null, "carl") };
            filter.Initialize(records).Wait();
            filter.SelectedUserIndex = 2;

            filter.Initialize(records).Wait();

            Assert.Equal("carl", filter.SelectedUser.UserName);
        }

        // --- Context menu: the protected file operations the secure delete and duplicate run through, and their shell entries ---

        /// <summary> The operating system's impersonation: records the account each delegate runs under. </summary>
        private class Impersonation : IImpersonation
        {
            public readonly List<ImpersonationAccount> Accounts = new List<ImpersonationAccount>();
            public object Impersonate(ImpersonationAccount account, Delegate d, params object[] args) { Accounts.Add(account); return d.DynamicInvoke(args); }
            public void Impersonate(ImpersonationAccount account, Action action) { Accounts.Add(account); action(); }
            public void Impersonate<T>(ImpersonationAccount account, Action<T> action, T arg) { Accounts.Add(account); action(arg); }
            public T Impersonate<T>(ImpersonationAccount account, Func<T> func) { Accounts.Add(account); return func(); }
            public T Impersonate<T>(ImpersonationAccount account, Func<T> func, T fallbackValue) { Accounts.Add(account); return func(); }
            public T Impersonate<TArg, T>(ImpersonationAccount account, Func<TArg, T> func, TArg arg) { Accounts.Add(account); return func(arg); }
            public T Impersonate<TArg, T>(ImpersonationAccount account, Func<TArg, T> func, TArg arg, T fallbackValue) { Accounts.Add(account); return func(arg); }
        }

        /// <summary> A secure delete (DeleteOperation runs File.Delete through these operations): a file of the
        /// protected data folder is deleted under the internal data account, or the folder's own credentials; others as the user. </summary>
        [Fact]
        public void ProtectedFilesAreDeletedUnderTheDataFolderAccount()
        {
            var dataFolder = Path.Combine(folder, "Data");
            Directory.CreateDirectory(dataFolder);
            var protectedFile = Path.Combine(dataFolder, "Assay.mrx");
            var otherFile = Path.Combine(folder, "Other.mrx");
            File.WriteAllText(protectedFile, "x");
            File.WriteAllText(otherFile, "x");
            var configuration = new SecurityConfiguration { Enable = true };
            configuration.DataFolder.Path = dataFolder;
            configuration.DataFolder.IsProtected = true;
            var impersonation = new Impersonation();
            IProtectedFileOperations operations = new ImpersonatedFileOperations(configuration, impersonation, container.Resolve<ILog>());
            Func<string, bool> delete = f => { File.Delete(f); return true; };

            Assert.True(operations.Execute(delete, protectedFile));
            Assert.True(operations.Execute(delete, otherFile));

            Assert.False(File.Exists(protectedFile) || File.Exists(otherFile));
            Assert.Equal(EnhancedSecuritySettings.AccountAssayDataUserName, impersonation.Accounts[0].UserName);
            Assert.True(impersonation.Accounts[1].IsEmpty);

            configuration.DataFolder.UseCustomCredentials = true;
            configuration.DataFolder.Username = "labdata";
            operations = new ImpersonatedFileOperations(configuration, impersonation, container.Resolve<ILog>());
            operations.Execute(f => File.Exists(f), protectedFile);
            Assert.Equal("labdata", impersonation.Accounts[2].UserName);

            configuration.Enable = false;
            operations = new ImpersonatedFileOperations(configuration, impersonation, container.Resolve<ILog>());
            operations.Execute(f => File.Exists(f), protectedFile);
            Assert.True(impersonation.Accounts[3].IsEmpty);
        }

        /// <summary> A folder beside the protected data folder, its name starting with the data folder's, is the user's. </summary>
        [Fact]
        public void FilesOfAFolderBesideTheDataFolderAreTheUsers()
        {
            var configuration = new SecurityConfiguration { Enable = true };
            configuration.DataFolder.Path = Path.Combine(folder, "Data");
            configuration.DataFolder.IsProtected = true;
            var impersonation = new Impersonation();
            IProtectedFileOperations operations = new ImpersonatedFileOperations(configuration, impersonation, container.Resolve<ILog>());

            operations.Execute(f => File.Exists(f), Path.Combine(folder, "Data2", "Assay.mrx"));

            Assert.True(impersonation.Accounts.Single().IsEmpty);
        }

        private class Installation : NormeRex.PlugIns.Configuration.IInstallation
        {
            public string InstallationFolder { get; set; }
        }

        /// <summary> Enabling security puts "Secure Copy + Paste" and "Secure Delete" on the assay files' shell menus,
        /// each running the context menu program with its verb on the clicked file. </summary>
        [Fact]
        public void SecureFileOperationsAreAddedToTheAssayFilesShellMenus()
        {
            var fileTypes = new[] { "AssayProtocol", "AssayResults", "AssaySampleLayout" };
            var created = fileTypes.Where(t => Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(t) == null).ToList();
            foreach (var t in fileTypes)
            {
                Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(t + "\\shell").Dispose();
            }
            try
            {
                var operations = new NormeRex.Desktop.Security.Helpers.SecureFileOperations(new Installation { InstallationFolder = folder });

                operations.SetupSecureFileOperations();

                using (var delete = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("AssayResults\\shell\\Secure Delete\\command"))
                {
                    var program = Path.Combine(folder, "NormeRex.Desktop.Security.ContextMenu.exe");
                    Assert.Equal("\"" + program + "\" /delete \"%1\"", delete.GetValue(""));
                }
                using (var copy = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("AssayProtocol\\shell\\Secure Copy + Paste\\command"))
                {
                    Assert.EndsWith("/duplicate \"%1\"", (string)copy.GetValue(""));
                }

                using (var separator = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("AssaySampleLayout\\shell\\Secure Separator"))
                {
                    Assert.Equal(8, separator.GetValue("CommandFlags"));
                }
            }
            finally
            {
                foreach (var t in created)
                {
                    Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(t);
                }
            }
        }
    }
}
