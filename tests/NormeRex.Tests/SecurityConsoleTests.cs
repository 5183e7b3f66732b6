namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Logging;
    using NormeRex.Security.Authorisation;
    using NormeRex.Security.Common;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Files;
    using NormeRex.Security.SecurityManagement.Transactions;
    using NormeRex.Security.UserManagement.ViewModels;
    using Xunit;

    /// <summary>
    /// The jobs beneath the user management console (registered by RegisterSecurityTypes) and the log consoles:
    /// the console's screens stage user changes in TransactionUserManagement and group rights in its
    /// TransactionGroupManagement (over the XML authorisation), list users by UserViewModel, edit groups through
    /// the (internal) GroupManagementViewModel/AuthorisationGroupViewModel, and show the logs through the (internal)
    /// LoginLogProvider/AuditTrailReport. The screens themselves are WPF and are not touched.
    /// </summary>
    public class SecurityConsoleTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexSecurityConsole" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly DependencyContainer container = new DependencyContainer();
        private readonly Store store = new Store();
        private readonly SimpleXmlAuthorisation authorisation;
        private readonly TransactionGroupManagement groups;

        public SecurityConsoleTests()
        {
            container.RegisterSingleton<ILog, Log>();
            var log = container.Resolve<ILog>();
            var gateway = new ConfigurationFilesGateway(ProtectedFolder.Create(new DiskFileSystem(log).GetFolder(folder)), log);
            container.RegisterInstance<IConfigurationFilesGateway>(gateway);
            container.RegisterInstance<IProtectedFolder>(ProtectedFolder.Create(new DiskFileSystem(log).GetFolder(folder)));
            container.RegisterInstance<IUserManagement>(store);
            gateway.WriteAuthorisationDefinitions(new AuthorisationDefinitions
            {
                Definition = new[]
                {
                    new AuthorisationDefinitionsDefinition
                    {
                        Id = "Protocol", Name = "Protocol",
                        Operation = new[] { new AuthorisationDefinitionsDefinitionOperation { Id = "Delete", Name = "Delete" }, new AuthorisationDefinitionsDefinitionOperation { Id = "Export", Name = "Export" } },
                    },
                },
            });
            gateway.WriteAuthorisationGroups(new AuthorisationGroups
            {
                Group = new[]
                {
                    Group("g1", "Analysts", true, false),
                    Group("g2", "Reviewers", false, false),
                },
            });
            gateway.WriteSignatureDefinitions(new ElectronicSignatureDefinitions { Reason = new[] { new ElectronicSignatureDefinitionsReason { Id = "Approved", Name = "Approved" } } });
            authorisation = new SimpleXmlAuthorisation(container);
            authorisation.Initialise();
            groups = new TransactionGroupManagement(authorisation, all => null);
            container.RegisterInstance(groups);
        }

        public void Dispose()
        {
            container.Dispose();
            Directory.Delete(folder, true);
        }

        private static AuthorisationGroupsGroup Group(string id, string name, bool delete, bool export) => new AuthorisationGroupsGroup
        {
            Id = id, Name = name,
            Definition = new[]
            {
                new AuthorisationGroupsGroupDefinition
                {
                    Id = "Protocol",
                    Operation = new[] { new AuthorisationGroupsGroupDefinitionOperation { Id = "Delete", Value = delete }, new AuthorisationGroupsGroupDefinitionOperation { Id = "Export", Value = export } },
                },
            },
        };

        private static Type Internal(string name) => typeof(SimpleXmlAuthorisation).Assembly.GetType(name, true);

        private static object Get(object target, string property) =>
            target.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        private static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        /// <summary>
        /// A user entered in the console's user editor whose Windows account was not found (UserEditorViewModel gives it
        /// a temporary id) is listed as undefined, under its group's name, and reaches the user store only on commit.
        /// </summary>
        [Fact]
        public void UserAddedWithoutASystemAccountIsListedUndefinedAndStoredOnCommit()
        {
            var users = new TransactionUserManagement(store);
            var added = new UserSettings { UserId = UserIds.GenerateTempId(), UserName = "carl", Group = "g2", IsEnabled = true, Level = UserLevel.User };

            users.AddUser(added);
            var listed = UserViewModel.Create(added, groups);

            Assert.True(listed.IsUndefined);
            Assert.Equal("Reviewers", listed.GroupName);
            Assert.Equal("None", UserViewModel.Create(new UserSettings { UserId = "u9", Group = "gone" }, groups).GroupName);
            Assert.DoesNotContain(store.Users, u => u.UserName == "carl");
            Assert.Throws<InvalidOperationException>(() => users.AddUser(new UserSettings { UserId = "u7", UserName = "carl" }));

            users.CommitChanges();
            Assert.Contains(store.Users, u => u.UserName == "carl" && u.Group == "g2");
        }

        /// <summary>
        /// Modifying a user as the console's user list does (a rename, then the edited settings: here disabled and moved
        /// to another group) changes the store only on commit, renaming before updating.
        /// </summary>
        [Fact]
        public void ModifiedUserIsRenamedThenDisabledInTheStoreOnCommit()
        {
            var users = new TransactionUserManagement(store);
            var edited = new UserSettings(users.GetUserSettings("u1")) { UserName = "anna.berg", IsEnabled = false, Group = "g2" };

            users.RenameUser("anna", edited);
            users.UpdateUser(edited.UserId, edited);
            Assert.Equal("anna", store.Users[0].UserName);

            users.CommitChanges();
            Assert.Equal(new[] { "Rename anna to anna.berg", "Update u1" }, store.Calls);
            var stored = store.Users[0];
            Assert.Equal("anna.berg", stored.UserName);
            Assert.False(stored.IsEnabled);
            Assert.Equal("g2", stored.Group);
        }

        /// <summary>
        /// Settings edited under the same name but with another user ID update the store's user by the ID it has there.
        /// </summary>
        [Fact]
        public void UserUpdatedWithAnotherIdIsUpdatedInTheStoreByItsStoredId()
        {
            var users = new TransactionUserManagement(store);
            var edited = new UserSettings(users.GetUserSettings("u1")) { UserId = "u7", IsEnabled = false };

            users.UpdateUser(edited.UserId, edited);
            users.CommitChanges();

            Assert.Equal(new[] { "Update u1" }, store.Calls);
            Assert.False(store.Users[0].IsEnabled);
        }

        /// <summary>
        /// The group window changes a group's rights: the edited switches are written into the group (as after the edit
        /// dialog's OK) and saved, which commits them to the authorisation files.
        /// </summary>
        [Fact]
        public void RightsChangedInTheGroupWindowAreCommittedToTheAuthorisation()
        {
            var window = Activator.CreateInstance(Internal("App.Archiving.GroupManagementViewModel"), (IDependencyContainer)container);
            var group = Get(window, "SelectedGroup");
            Assert.Equal("Analysts", Get(group, "Name"));
            var operations = ((IEnumerable)Get(((IEnumerable)Get(group, "AuthorizationDefinitions")).Cast<object>().Single(), "Operations")).Cast<object>().ToList();
            var export = operations.Single(o => (string)Get(o, "Id") == "Export");
            export.GetType().GetProperty("Value").SetValue(export, true);
            Assert.False(groups.CanUserPerformOperation("g1", "Protocol", "Export"));

            Call(group, "ApplyChanges");
            groups.UpdateAuthorisationGroup((AuthorisationGroup)Call(group, "ToAuthorisationGroup"));
            Assert.False(authorisation.CanUserPerformOperation("g1", "Protocol", "Export"));
            Assert.Null(Call(window, "Save"));

            var reread = new SimpleXmlAuthorisation(container);
            reread.Initialise();
            Assert.True(reread.CanUserPerformOperation("g1", "Protocol", "Export"));
            Assert.True(reread.CanUserPerformOperation("g1", "Protocol", "Delete"));
            Assert.False(reread.CanUserPerformOperation("g2", "Protocol", "Export"));
        }

        /// <summary> The group editor refuses an empty name, another group's name and the reserved "None". </summary>
        [Fact]
        public void GroupEditorRefusesEmptyTakenAndReservedNames()
        {
            var group = Activator.CreateInstance(Internal("App.Archiving.AuthorisationGroupViewModel"), groups.GetAuthorisationGroupDetails("g1"), (IAuthorisation)groups);
            void Rename(string name) => group.GetType().GetProperty("Name").SetValue(group, name);

            Assert.Null(Call(group, "Validate"));
            Rename("");
            Assert.Equal("Group name must not be empty", Call(group, "Validate"));
            Rename("Reviewers");
            Assert.Equal("Authorisation group with the same name already exists", Call(group, "Validate"));
            Rename("None");
            Assert.Equal("The given authorisation group name is reserved and can not be applied", Call(group, "Validate"));
        }

        private T LoadLog<T>(string className, string fileName) where T : class, ISecurityLog
        {
            var log = PlugInFactory.CreatePlugIn<T>("NormeRex", className, container);
            log.Initialise(Path.Combine(folder, fileName), LogFileInitFrequency.Month);
            return log;
        }

        /// <summary>
        /// The rows a log console shows and exports, made as its view model makes them (its LoginLogProvider and
        /// AuditTrailReport, on WPF's flow-document tables, do not load under Mono): the log exported as XML and read
        /// back through the protected folder, one row view model a record, and the CSV export of their details.
        /// </summary>
        private List<object> ConsoleRows<TLog, TRecord>(ISecurityLog log, string rowViewModel) where TLog : class, IHasLogRecords, new()
        {
            var xml = Path.Combine(folder, "export.xml");
            log.ExportLogAsXml(xml);
            var read = container.Resolve<IProtectedFolder>().Deserialize<TLog>(xml);
            return read.LogOperations.OfType<TRecord>().Select(r => Activator.CreateInstance(Internal(rowViewModel), r)).ToList();
        }

        private static string[] Csv(IEnumerable<object> rows, string recordType)
        {
            var details = rows.Select(r => Call(r, "GetDetails")).ToList();
            var array = Array.CreateInstance(Internal(recordType), details.Count);
            for (int i = 0; i < details.Count; i++)
                array.SetValue(details[i], i);
            var csv = (string)typeof(CsvSerializer<>).MakeGenericType(Internal(recordType)).GetMethod("SerializeAsCsv").Invoke(null, new object[] { array });
            return csv.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary> The login log console shows each attempt as its type and description, and exports them as CSV. </summary>
        [Fact]
        public void LoginLogConsoleRowsAreShownAndExportedAsCsv()
        {
            using (var log = LoadLog<ILogInLog>("NormeRex.Security.Logs.SQLite.LogInLogSQLiteLogProvider", "LoginLog.logdb"))
            {
                log.LogLogInAttempt("anna", "u1", true, "");
                log.LogLogInAttempt("bert", "u2", false, "Wrong password, try again.");

                var rows = ConsoleRows<LoginLog, LoginLogOperation>(log, "Reporting.LoginLogViewModel");

                Assert.Equal(new[] { "anna", "bert" }, rows.Select(r => (string)Get(r, "UserName")));
                Assert.Equal("LogIn Wrong password, try again.", Get(rows[1], "Content"));
                var lines = Csv(rows, "Reporting.ResultRecord");
                Assert.Equal("Date/Time,UserName,Type,Success,Description", lines[0]);
                Assert.EndsWith(",bert,LogIn,False,\"Wrong password, try again.\"", lines[2]);
            }
        }

        /// <summary> The audit trail console shows each entry as its type and data, and exports them as CSV. </summary>
        [Fact]
        public void AuditTrailConsoleRowsAreShownAndExportedAsCsv()
        {
            using (var trail = LoadLog<IAuditTrail>("NormeRex.Security.Logs.SQLite.AuditTrailSQLiteLogProvider", "AuditTrail.logdb"))
            {
                trail.AddEntry("anna", "u1", "UserChanged", "bert locked");

                var row = ConsoleRows<AuditTrail, AuditTrailEntry>(trail, "Reporting.AuditTrailViewModel").Single();

                Assert.Equal("UserChanged bert locked", Get(row, "Content"));
                var lines = Csv(new[] { row }, "Reporting.PlainDataRecord");
                Assert.Equal("Date/Time,UserName,Type,Data", lines[0]);
                Assert.EndsWith(",anna,UserChanged,bert locked", lines[1]);
            }
        }

        /// <summary>
        /// The archive settings window's choices, turned by its (internal) ArchiveViewModel into the archiver's request as
        /// ArchiveSettingsPresenter does after OK: the request names the chosen folder, and an end date names the archive
        /// and keeps the later entries in the log when the archived ones are deleted; all entries takes every one.
        /// </summary>
        [Fact]
        public void ArchiveSettingsChooseTheEntriesTheArchiveTakesFromTheLogs()
        {
            using (var trail = LoadLog<IAuditTrail>("NormeRex.Security.Logs.SQLite.AuditTrailSQLiteLogProvider", "AuditTrail.logdb"))
            {
                trail.AddEntry("anna", "u1", "UserChanged", "bert locked");
                var log = container.Resolve<ILog>();
                var settings = Activator.CreateInstance(Internal("App.Archiving.ArchiveViewModel"), new DiskFileSystem(log), log);
                void Choose(string property, object value) => settings.GetType().GetProperty(property).SetValue(settings, value);
                LogRecordFilter Archived(object request) => (LogRecordFilter)Internal("App.Archiving.ArchiveFilters").GetMethod("CreateRecordFilter").Invoke(null, new[] { request });
                var endDate = DateTime.Today.AddDays(-2);

                Choose("IsAllEntries", false);
                Choose("EndDate", endDate);
                var request = Call(settings, "BuildArchiveSettings");

                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ((IFolder)Get(request, "TargetFolder")).Path);
                Assert.Equal(endDate.ToString("yy-MM-dd"), Internal("App.Archiving.ArchiveFilters").GetMethod("FormatCutoffDate").Invoke(null, new[] { request }));
                Assert.True((bool)Get(request, "DeleteArchivedLogs"));
                trail.DeleteRecords(Archived(request));
                Assert.Single(trail.EnumerateRecords(_ => true));

                Choose("IsAllEntries", true);
                request = Call(settings, "BuildArchiveSettings");
                trail.DeleteRecords(Archived(request));
                Assert.Empty(trail.EnumerateRecords(_ => true));
            }
        }

        /// <summary> A user store of two users, recording the changes committed to it. </summary>
        private sealed class Store : IUserManagement
        {
            public List<UserSettings> Users { get; } = new List<UserSettings>
            {
                new UserSettings { UserId = "u1", UserName = "anna", Group = "g1", IsEnabled = true, Level = UserLevel.SystemAdministrator },
                new UserSettings { UserId = "u2", UserName = "bert", Group = "g2", IsEnabled = true, Level = UserLevel.User },
            };

            public List<string> Calls { get; } = new List<string>();

            public bool PasswordValidation => false;
            public bool ExplicitAuthentication => true;
            public bool CanCreateUsers => true;
            public string UserDomainName => string.Empty;
            public string AnonymousUserName => null;
            public SecurityLevels ConsoleAccess => SecurityLevels.SecurityAdministrator;
            public void Init(UserManagementSettings settings) { }
            public void ReloadData(bool authenticate = false, Action<DataLoadSummary> onReloaded = null) { }
            public void ReadConfig() { }
            public IEnumerable<IUserSettings> GetUsers() => Users;
            public IUserSettings GetUserSettings(string userId) => Users.SingleOrDefault(u => u.UserId == userId);
            public ISecurityIdentity FindSystemIdentity(string identityName) => null;
            public string ValidateUser(IUserSettings user) => null;
            public void AddUser(IUserSettings settings) => Users.Add(new UserSettings(settings));

            public void RenameUser(string oldName, IUserSettings settings)
            {
                Calls.Add("Rename " + oldName + " to " + settings.UserName);
                Users.Single(u => u.UserName == oldName).UserName = settings.UserName;
            }

            public void UpdateUser(string userId, IUserSettings updatedSettings)
            {
                Calls.Add("Update " + userId);
                Users[Users.FindIndex(u => u.UserId == userId)] = new UserSettings(updatedSettings);
            }

            public void SetUserPassword(string userId, string oldPassword, string newPassword) { }
            public void SetUserEnabledState(string userId, bool state) => Users.Single(u => u.UserId == userId).IsEnabled = state;
            public void SetUserLockedState(string userId, bool state) => Users.Single(u => u.UserId == userId).IsLocked = state;
            public void SetUserLoginSummary(string userId, string message) { }
        }
    }
}
