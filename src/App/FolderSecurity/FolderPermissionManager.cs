/*
 * Sets access rules on a folder tree through sessions that the visitor opens per folder or file.
 * SetCurrentUserOwnership and ApplyManagerPermissions first walk the tree: the root session runs
 * Grant, Refresh, Open and Revoke with the current identity, and every nested folder and file runs
 * Grant, Open and Close. ApplyManagerPermissions then opens one more session on
 * SecurityPaths.Manager for the manager account, the two groups and the named administrators.
 * ApplyDataFolderPermissions does the same on the configured data folder without the tree walk,
 * adding the routine account only for the MAD method. The current identity is read once and shared
 * by all these steps.
 */
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;

using Logging = NormeRex.PlugIns.Logging;

namespace App.FolderSecurity
{
    /// <summary> Grants NormeRex Users, Administators and NormeRex.Security.Manager account necessary rights
    /// to folders that are used by the security subsystem. </summary>
    internal class FolderPermissionManager
    {
        private readonly IWindowsAccounts accounts;
        private readonly IFileSystemVisitor protectorFactory;
        private readonly IFileSystem fileSystem;
        private readonly Logging.ILog log;
        /// <summary>
        /// Read once in the constructor from GetCurrentUser; every Grant and Revoke on the current
        /// user in this instance uses this value.
        /// </summary>
        private readonly ISecurityIdentity currentIdentity;

        public FolderPermissionManager(
            IWindowsAccounts accounts,
            IFileSystemVisitor protectorFactory,
            IFileSystem fileSystem,
            Logging.ILog log)
        {

            // Checked separately because the constructor calls GetCurrentUser on it right after
            // storing it.
            if (accounts is null) throw new System.ArgumentNullException(nameof(accounts));

            this.accounts = accounts;
            this.protectorFactory = protectorFactory ?? throw new System.ArgumentNullException(nameof(protectorFactory));
            this.fileSystem = fileSystem ?? throw new System.ArgumentNullException(nameof(fileSystem));
            this.log = log ?? throw new System.ArgumentNullException(nameof(log));
            this.currentIdentity = accounts.GetCurrentUser();
        }

        private IWindowsAccounts Accounts => accounts;
        private IFileSystemVisitor ProtectorFactory => protectorFactory;
        private IFileSystem FileSystem => fileSystem;
        private Logging.ILog Log => log;
        private ISecurityIdentity CurrentIdentity => currentIdentity;

        /// <summary>
        /// The folder at folderPath gets the root sequence and everything beneath it gets the
        /// nested sequence; no group or account rules are applied here.
        /// </summary>
        public void SetCurrentUserOwnership(string folderPath)
        {
            Log.Trace("SetCurrentUserOwnership()");
            IFolder folder = FileSystem.GetFolder(folderPath);
            InitRootAndResetNestedEntities(folder);
        }

        public void ApplyManagerPermissions(SecurityConfiguration configuration)
        {
            // The path comes from SecurityPaths.Manager, not from the configuration argument.
            IFolder managerFolder = FileSystem.GetFolder(SecurityPaths.Manager);

            // The reset runs in its own sessions, and each is disposed before the session below
            // opens, so the following rules are applied on top of the reset tree.
            InitRootAndResetNestedEntities(managerFolder);
            using (var protector = ProtectorFactory.VisitFolder(managerFolder))
            {
                // All three steps share one session, which is disposed when the using block ends,
                // even if the manager account lookup throws.
                GrantAccountAccessToManagerFolder(protector, configuration.InternalAccounts);
                GrantFullControlOverManagerFolder(protector);
                GrantAdministratorsAccess(protector, configuration.Administrators);
            }

        }

        public void ApplyDataFolderPermissions(SecurityConfiguration configuration)
        {
            // A user-default data folder is left untouched: no session is opened and nothing
            // beneath it is reset.
            if (configuration.DataFolder.IsUserDefault())
            {
                return;
            }

            IFolder dataFolder = FileSystem.GetFolder(configuration.DataFolder.Path);
            using (var protector = ProtectorFactory.VisitFolder(dataFolder))
            {
                // Throws ArgumentException if the data account or, under MAD, the routine account
                // cannot be found.
                GrandFilesAndAuthenticationAccess(
                    protector,
                    configuration.InternalAccounts,
                    configuration.Authentication);
                GrantFullControlOverManagerFolder(protector);
                GrantAdministratorsAccess(protector, configuration.Administrators);
            }
        }

        /// <summary>
        /// The Admins group identity goes to Revoke and the Users group identity goes to Authorize
        /// on the same session.
        /// </summary>
        private void GrantFullControlOverManagerFolder(ISession protector)
        {
            protector.Revoke(Accounts.GetAdminsGroupIdentity());
            protector.Authorize(Accounts.GetUsersGroupIdentity());
        }

        private void GrantAdministratorsAccess(
            ISession protector,
            Administrators administrators)
        {
            // Primary and Secondary are handled independently, so a blank or unknown one does not
            // stop the other.
            GrantIdentityAccess(protector, administrators.Primary);
            GrantIdentityAccess(protector, administrators.Secondary);
        }

        private void GrantIdentityAccess(
            ISession protector,
            string username)
        {
            // When Str.E returns true for the name, the entry is skipped without a lookup.
            if (Str.E(username))
            {
                return;
            }

            ISecurityIdentity identity = GetIdentity(username);
            // An unknown administrator name is skipped silently, unlike the internal accounts,
            // which throw.
            if (identity is null)
            {
                return;
            }

            protector.Revoke(identity);
        }

        private void GrantAccountAccessToManagerFolder(ISession protector, InternalAccounts accounts)
        {
            // The manager account must exist; otherwise ArgumentException is thrown before this
            // method calls the session.
            ISecurityIdentity managerIdentity = GetIdentity(accounts.ManagerAccountUsername);
            if (managerIdentity is null)
            {
                throw new System.ArgumentException($"User {accounts.ManagerAccountUsername} does not exist.");
            }

            protector.Revoke(managerIdentity);
        }

        private void GrandFilesAndAuthenticationAccess(ISession protector, InternalAccounts accounts, Authentication authentication)
        {
            ISecurityIdentity dataIdentity = GetIdentity(accounts.DataAccountUsername);
            if (dataIdentity is null)
            {
                throw new System.ArgumentException($"User {accounts.DataAccountUsername} does not exist.");
            }
            protector.Revoke(dataIdentity);

            SetRoutineAccountAccess(protector, authentication);
        }

        private void SetRoutineAccountAccess(ISession protector, Authentication authentication)
        {
            // Only the MAD method involves a routine account; for any other method no lookup is
            // made.
            if (authentication.Method != AuthenticationMethod.MAD)
            {
                return;
            }

            ISecurityIdentity routineIdentity = GetIdentity(authentication.RoutineAccount);
            if (routineIdentity is null)
            {
                throw new System.ArgumentException($"Routine account {authentication.RoutineAccount} was not found.");
            }

            protector.Authorize(routineIdentity);
        }

        private void InitRootAndResetNestedEntities(IFolder folder)
        {
            Log.Trace($"{nameof(InitRootAndResetNestedEntities)}({folder})");

            SetFullControl(folder);
            ResetNestedEntities(folder);
        }

        private void SetFullControl(IFolder folder)
        {
            Log.Trace($"{nameof(SetFullControl)}({folder})");
            // Grant, Refresh, Open and Revoke all run on one session, in this order.
            using (var protector = ProtectorFactory.VisitFolder(folder))
            {
                protector.Grant(CurrentIdentity);
                protector.Refresh();
                protector.Open();
                protector.Revoke(CurrentIdentity);
            }
        }

        /// <summary>
        /// Depth-first: each subfolder and its whole subtree are done before this folder's own
        /// files. For example, with root\A\x.txt and root\y.txt, A is cleared, then x.txt, then
        /// y.txt.
        /// </summary>
        private void ResetNestedEntities(IFolder folder)
        {
            Log.Trace($"{nameof(ResetNestedEntities)}({folder})");

            foreach (var nestedFolder in folder.EnumerateFolders())
            {
                ResetFolderAndNestedEntities(nestedFolder);
            }
            foreach (var file in folder.EnumerateFiles("*", false))
            {
                ClearFileAccess(file);
            }
        }

        private void ResetFolderAndNestedEntities(IFolder folder)
        {
            Log.Trace($"{nameof(ResetFolderAndNestedEntities)}({folder})");

            ClearFolderAccess(folder);
            ResetNestedEntities(folder);
        }

        private void ClearFolderAccess(IFolder folder)
        {
            Log.Trace($"{nameof(ClearFolderAccess)}({folder})");
            using (var protector = ProtectorFactory.VisitFolder(folder))
            {
                ResetAccess(protector);
            }
        }

        private void ClearFileAccess(IFile file)
        {
            Log.Trace($"{nameof(ClearFileAccess)}({file})");
            using (var protector = ProtectorFactory.VisitFile(file))
            {
                ResetAccess(protector);
            }
        }

        /// <summary>
        /// Shared by folders and files so both get the same Grant, Open and Close sequence.
        /// </summary>
        private void ResetAccess(ISession protector)
        {
            Log.Trace("SetOwnershipAndInheritRules()");
            protector.Grant(CurrentIdentity);
            protector.Open();
            protector.Close();
        }

        /// <summary>
        /// Credentials are passed as null, and a null result is returned unchanged; callers decide
        /// whether to skip it or throw.
        /// </summary>
        private ISecurityIdentity GetIdentity(string username)
        {
            Log.Debug($"FolderPermissions.GetIdentity({username})");
            ISecurityIdentity identity = Accounts.FindIdentity(
                username,
                default(NormeRex.Security.Common.UserCredentials?));
            // The null-conditional reads keep a missing identity from throwing here; it logs as
            // empty fields.
            Log.Debug("Found identity " + identity?.Id + ";" + identity?.Name + ";" + identity?.Domain);
            return identity;
        }
    }
}
