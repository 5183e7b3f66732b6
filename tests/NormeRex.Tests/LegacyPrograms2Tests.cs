namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using NormeRex.PlugIns.Interfaces.Security;
    using UserManagementLibrary.ViewModels;
    using Xunit;

    /// <summary>
    /// An X display for the legacy WinForms programs' message boxes: the one given when its server is up, else a virtual
    /// X server (Xvfb) started here. WinForms keeps its display for the whole process, so the server is not stopped
    /// after the class: it ends with the last client (-terminate), and at the latest when the process ends.
    /// (LayoutRenderingTests' fixture stops its server after its class and leaves DISPLAY naming it.)
    /// </summary>
    public sealed class LegacyXDisplayFixture
    {
        private static readonly object Gate = new object();
        private static Process server;

        public LegacyXDisplayFixture()
        {
            lock (Gate)
            {
                var display = Environment.GetEnvironmentVariable("DISPLAY");
                if (!string.IsNullOrEmpty(display) && (!display.StartsWith(":") || File.Exists("/tmp/.X11-unix/X" + display.Substring(1).Split('.')[0])))
                {
                    return;
                }

                var number = Enumerable.Range(110, 100).First(n => !File.Exists($"/tmp/.X{n}-lock") && !File.Exists($"/tmp/.X11-unix/X{n}"));
                server = Process.Start(new ProcessStartInfo("Xvfb", $":{number} -nolisten tcp -terminate -screen 0 800x600x24")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                });
                server.ErrorDataReceived += (s, e) => { };
                server.BeginErrorReadLine();
                server.BeginOutputReadLine();
                for (var i = 0; i < 100 && !File.Exists($"/tmp/.X11-unix/X{number}"); i++) { Thread.Sleep(50); }
                Environment.SetEnvironmentVariable("DISPLAY", $":{number}");
                AppDomain.CurrentDomain.ProcessExit += (s, e) =>
                {
                    if (!server.HasExited) { Process.Start("kill", $"-TERM {server.Id}")?.WaitForExit(); }
                };
            }
        }
    }

    /// <summary>
    /// The legacy programs: SecureFileOp (the secure delete and duplicate of the legacy software's files)
    /// and SecurityManager (log in, then UserManagementLibrary's user management console), started from their own Mains
    /// under Mono. Both make MantaSecurityManager, which Mono cannot make (WPF), and SecureFileOp first reads the legacy
    /// software's preferences, whose COM class is not registered here (stubs/Manta.Interop): each start ends in its
    /// error message, which the tests answer. The user console's logic beneath its windows (UserManagementLibrary's user
    /// view model and its checks) runs as the console's user details dialog uses it.
    /// </summary>
    public class LegacyPrograms2Tests : IClassFixture<LegacyXDisplayFixture>, IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexLegacyPrograms2" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SecureDeleteStartsFromItsMainAndLeavesTheFileWhenTheLegacySoftwareIsNotInstalled()
        {
            var file = Path.Combine(folder, "run.ars");
            File.WriteAllText(file, "results");

            var shown = RunMain("SecureFileOp", "SecureFileOp.Program", "/delete", file);

            var message = Assert.Single(shown);
            Assert.StartsWith("Error|", message);
            Assert.Contains("MAdmin.MantaPreferences class is not registered", message);
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void SecureFileOpRefusesAStartWithoutAnOperationAndAFile()
        {
            var shown = RunMain("SecureFileOp", "SecureFileOp.Program", "/duplicate");

            Assert.Equal(new[] { "Error|This tool has been launched with the wrong number of arguments." }, shown);
        }

        [Fact]
        public void SecureDuplicateProposesTheFirstCopyNameNotOnDisk()
        {
            var file = Path.Combine(folder, "layout.mlo");
            File.WriteAllText(file, "layout");
            var createName = Assembly.Load("SecureFileOp").GetType("SecureFileOp.Program", true).GetMethod("CreateDuplicateFilename");

            Assert.Equal(Path.Combine(folder, "Copy of layout.mlo"), createName.Invoke(null, new object[] { file }));
            File.WriteAllText(Path.Combine(folder, "Copy of layout.mlo"), "copy");
            File.WriteAllText(Path.Combine(folder, "Copy (1) of layout.mlo"), "copy");
            Assert.Equal(Path.Combine(folder, "Copy (2) of layout.mlo"), createName.Invoke(null, new object[] { file }));
        }

        [Fact]
        public void SecurityManagerStartsFromItsMainAndReportsThatTheSecurityWrapperCannotBeMadeHere()
        {
            var shown = RunMain("SecurityManager", "SecurityManager.Program");

            var message = Assert.Single(shown);
            Assert.EndsWith("Error", message.Split('|')[0]);
            Assert.Contains("PresentationFramework", message);
        }

        [Fact]
        public void UserDetailsRefuseANameInUseAndAShortPasswordAndTakeTheGroupChosen()
        {
            var options = new SecurityOptions(6);
            var user = new UserViewModel(options, true, new[] { "anna" }, new Groups(), false)
            {
                UserName = "anna",
                FullName = "Anna Example",
                Password = "abc",
            };

            Assert.Equal("This user name is already in use. Please provide a unique user name.", user.Error);
            user.UserName = "bert";
            Assert.Equal("The password must be at least 6 characters long.", user.Error);
            user.Password = "abcdef";
            Assert.Null(user.Error);

            // A new user starts in no group ("None", first in the list); the list's next entry is the group of the module
            Assert.Equal("None", user.Group);
            user.SelectedGroupId = 1;
            Assert.Equal("g1", user.Group);
            Assert.Equal("Editors", user.AuthorisationGroup.Name);
            Assert.Equal(new[] { UserLevel.User, UserLevel.UserAdministrator }, user.AvailableLevels.ToArray());
        }

        [Fact]
        public void ModifiedUserRefusesAPasswordOfItsHistory()
        {
            var settings = new User { UserName = "anna", FullName = "Anna", Password = "current1", Group = "g1", PasswordHistory = new[] { "earlier1", "earlier2", "earlier3" } };
            var user = new UserViewModel(new SecurityOptions(4, historyCount: 3), true, settings, false, new Groups(), true);

            // The history kept is one less than the options' count: the oldest entry falls out
            Assert.Equal(new[] { "earlier1", "earlier2" }, user.PasswordHistory);
            Assert.Equal("Editors", user.AuthorisationGroup.Name);
            user.Password = "earlier2";
            Assert.Equal("This password has been used before. Please provide a different password.", user.Error);
            user.Password = "earlier3";
            Assert.Null(user.Error);
        }

        /// <summary>
        /// DataReader's readings (a driver found by its ProgID, which Mono cannot look up: no COM) need their settings and the
        /// positions to read before any driver is looked for.
        /// </summary>
        [Fact]
        public void ReadingsNeedTheirSettingsAndThePositionsToRead()
        {
            using (var reader = new NormeRex.Desktop.MantaIntegration.DataReader("Absent"))
            {
                var positions = new List<System.Collections.BitArray> { new System.Collections.BitArray(96, true) };
                Assert.Equal("settings", Assert.Throws<ArgumentNullException>(() => reader.StartReadings(null, positions)).ParamName);
                Assert.Equal("readPositions", Assert.Throws<ArgumentNullException>(() => reader.StartReadings(new byte[] { 1 }, null)).ParamName);
            }
        }

        /// <summary>
        /// Runs a program's Main on this thread, closing each message box it shows (a WinForms timer of this thread ticks
        /// in the box's modal loop); gives the boxes shown as "caption|text".
        /// </summary>
        private static List<string> RunMain(string assemblyName, string programType, params string[] args)
        {
            var main = Assembly.Load(assemblyName).GetType(programType, true).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            var shown = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form);
                        shown.Add(form.Text + "|" + text);
                        form.Close();
                    }
                };
                timer.Start();
                main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { args });
            }
            return shown;
        }

        private class SecurityOptions : ISecurityOptions
        {
            public SecurityOptions(int minLength, int historyCount = 0)
            {
                PasswordMinLength = minLength;
                PasswordHistoryCount = historyCount;
            }

            public int FailedLoginAttemptsCount => 3;
            public int SessionDuration => 0;
            public int PasswordHistoryCount { get; }
            public int PasswordAging => 0;
            public int PasswordMinLength { get; }
            public bool EncryptPassword => false;
            public string EncryptionKey => "";
            public bool SynchronizeMultipleProcesses => false;
            public string AuthenticationControllerAssemblyName => null;
        }

        /// <summary> The groups of an authorisation module: g1, "Editors" (no authorisation module of the plug-in contracts stands in the repo). </summary>
        private class Groups : IAuthorisation
        {
            public void Initialise(string groupsConfig, string definitionsConfig) { }
            public bool CanUserPerformOperation(string userGroupId, string definition, string operation) => false;
            public IEnumerable<AuthorisationGroupTitle> GetAvailableAuthorisationGroups() => new[] { new AuthorisationGroupTitle("g1", "Editors", "Edit protocols") };
            public AuthorisationGroup GetAuthorisationGroupDetails(string groupId) => groupId == "g1" ? new Group("g1", "Editors") : null;
            public AuthorisationGroup BuildGroupTemplate() => new Group("new", "");
            public void CreateAuthorisationGroup(AuthorisationGroup authorisationGroup) { }
            public void UpdateAuthorisationGroup(AuthorisationGroup authorisationGroup) { }
            public void RemoveAuthorisationGroup(string groupName) { }
        }

        private class Group : AuthorisationGroup
        {
            public Group(string id, string name) : base(id, name, "", new AuthorisationDefinition[0]) { }
            public override AuthorisationGroup DeepClone() => new Group(Id, Name);
        }

        private class User : IUserSettings
        {
            public string UserName { get; set; }
            public string FullName { get; set; }
            public string Password { get; set; }
            public bool IsEnabled => true;
            public bool IsLocked => false;
            public string Group { get; set; }
            public UserLevel Level => UserLevel.User;
            public DateTime LastPasswordChange => DateTime.UtcNow;
            public IEnumerable<string> PasswordHistory { get; set; }
            public string LastLoginAttempt => null;
            public bool IsPasswordChangeRequired => false;
        }
    }
}
