/*
 * Changes Windows access-control lists on folders and files so that chosen accounts get full,
 * read-only or restricted rights. Every public method follows the same steps: create the folder if
 * it is missing, read its current security descriptor, change that in-memory copy, then write it
 * back with SetAccessControl. Nothing reaches the disk until that final write. The file and
 * ownership paths enable the take-ownership privilege around the owner change. They also re-read
 * the descriptor afterwards, so that later edits build on what was actually stored.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using ProcessPrivileges;


namespace NormeRex.Desktop.Security.Helpers
{
    public static class FolderProtection
    {
        /// <summary>
        /// Grants the allowed account inheritable full control. If a second account is given, it
        /// also adds a deny rule for writing, deleting, executing and changing permissions or
        /// ownership, plus an optional ReadData allow. Inherited rules from the parent are kept,
        /// because inheritance protection is never changed here. AddAccessRule merges with existing
        /// rules for the same account rather than replacing them.
        /// </summary>
        public static void ProtectFolder(string folderToProtect, string accountFullAccessAllowed,
                                         string accountOrGroupDenied, bool allowDeniedToList)
        {
            CreateFolderIfNecessary(folderToProtect);

            var directoryInfo = new DirectoryInfo(folderToProtect);
            var directorySecurity = directoryInfo.GetAccessControl();

            // full access for PC user account
            directorySecurity.AddAccessRule(new FileSystemAccessRule(accountFullAccessAllowed,
                                                                     FileSystemRights.FullControl,
                                                                     InheritanceFlags.ContainerInherit |
                                                                     InheritanceFlags.ObjectInherit,
                                                                     PropagationFlags.None,
                                                                     AccessControlType.Allow));

            // deny access for others
            if (!string.IsNullOrEmpty(accountOrGroupDenied))
            {
                // When false, no allow rule is added, so the denied account's read access depends
                // only on rules already on the folder or inherited.
                if (allowDeniedToList)
                {
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(accountOrGroupDenied, FileSystemRights.ReadData,
                                                                             InheritanceFlags.ContainerInherit |
                                                                             InheritanceFlags.ObjectInherit,
                                                                             PropagationFlags.None,
                                                                             AccessControlType.Allow));
                }

                // ReadData is left out of this deny mask on purpose, so it does not cancel the
                // ReadData allow above. Windows evaluates explicit deny entries before explicit
                // allow entries, so these rights stay blocked even if the account also holds an
                // allow for them.
                directorySecurity.AddAccessRule(new FileSystemAccessRule(accountOrGroupDenied,
                                                                         FileSystemRights.WriteData |
                                                                         FileSystemRights.AppendData |
                                                                         FileSystemRights.ReadExtendedAttributes |
                                                                         FileSystemRights.WriteExtendedAttributes |
                                                                         FileSystemRights.ExecuteFile |
                                                                         FileSystemRights.DeleteSubdirectoriesAndFiles |
                                                                         FileSystemRights.WriteAttributes |
                                                                         FileSystemRights.Delete |
                                                                         FileSystemRights.ChangePermissions |
                                                                         FileSystemRights.TakeOwnership,
                                                                         InheritanceFlags.ContainerInherit |
                                                                         InheritanceFlags.ObjectInherit,
                                                                         PropagationFlags.None,
                                                                         AccessControlType.Deny));
            }

            directoryInfo.SetAccessControl(directorySecurity);
        }

        /// <summary>
        /// SetAccessRule removes every allow rule already held by this account before adding the
        /// new one. An account that previously had full control here therefore ends up with Read
        /// only.
        /// </summary>
        public static void AddReadPermissionToFolder(string folder, string accountReadAccessAllowed)
        {
            CreateFolderIfNecessary(folder);

            var directoryInfo = new DirectoryInfo(folder);
            var directorySecurity = directoryInfo.GetAccessControl();

            // read access for PC user account
            directorySecurity.SetAccessRule(new FileSystemAccessRule(accountReadAccessAllowed,
                                                                     FileSystemRights.Read,
                                                                     InheritanceFlags.ContainerInherit |
                                                                     InheritanceFlags.ObjectInherit,
                                                                     PropagationFlags.None,
                                                                     AccessControlType.Allow));

            directoryInfo.SetAccessControl(directorySecurity);
        }

        /// <summary>
        ///   Adds full control to the file for the currently logged user.
        /// </summary>
        /// <param name="path"> A path to the file. </param>
        public static void AddCurrentUserFullControlToFile(string path)
        {
            // A missing file is silently ignored rather than reported.
            if (!File.Exists(path))
                return;

            var file = new FileInfo(path);
            FileSecurity fileSecurity = file.GetAccessControl();

            // The account is built from the current process's domain and user name, so the caller
            // does not pass an identity.
            var account = new NTAccount(Environment.UserDomainName, Environment.UserName);

            // If we don't take owernship at first the following operation will throw an exception.
            using (new PrivilegeEnabler(Process.GetCurrentProcess(), new[] { Privilege.TakeOwnership }))
            {
                // The owner change and its write both happen while the privilege is enabled. The
                // privilege is released when the using block ends.
                fileSecurity.SetOwner(account);
                file.SetAccessControl(fileSecurity);
            }

            // After becoming the owner we can change access rights.
            fileSecurity = file.GetAccessControl();
            // The rule is non-inheritable, because a file has no children to pass it to.
            fileSecurity.AddAccessRule(CreateFullControlAccessRule(account.Value, true));
            // Turns off inheritance from the parent and discards the inherited rules instead of
            // copying them. Afterwards only explicit rules remain, including the new full-control
            // entry.
            fileSecurity.SetAccessRuleProtection(true, false);
            file.SetAccessControl(fileSecurity);
        }

        /// <summary>
        /// When an owner is given, ownership is taken first so that the permission write below is
        /// allowed. A null owner skips that step.
        /// </summary>
        public static void AddFullControlToFolder(string folder, string accountFullAccessAllowed,
                                                  IdentityReference ownerIdentity = null)
        {
            CreateFolderIfNecessary(folder);

            var directoryInfo = new DirectoryInfo(folder);
            var directorySecurity = directoryInfo.GetAccessControl();

            if (ownerIdentity != null)
            {
                using (new PrivilegeEnabler(Process.GetCurrentProcess(), new[] { Privilege.TakeOwnership }))
                {
                    directorySecurity.SetOwner(ownerIdentity);
                    directoryInfo.SetAccessControl(directorySecurity);
                    // Re-reading picks up the stored descriptor with the new owner, so the
                    // following edits start from it.
                    directorySecurity = directoryInfo.GetAccessControl();
                }
            }

            directorySecurity.AddAccessRule(CreateFullControlAccessRule(accountFullAccessAllowed));
            // As for files, inherited rules are dropped rather than copied. Only explicit rules,
            // including the new one, protect the folder.
            directorySecurity.SetAccessRuleProtection(true, false);

            directoryInfo.SetAccessControl(directorySecurity);
        }

        /// <summary>
        ///   Creates a FileSystemRights.FullControl access rule
        /// </summary>
        /// <param name="userOrGroupIdentity"> A user or group identity </param>
        /// <param name="inheriableOnly"> If true then the rule gets no inheritance flags; otherwise it is inherited by subfolders and files. </param>
        private static FileSystemAccessRule CreateFullControlAccessRule(string userOrGroupIdentity, bool inheriableOnly = false)
        {
            // With inheriableOnly set to true, the rule gets InheritanceFlags.None, which is the
            // form the file method uses. With false, the rule spreads to subfolders and files.
            return new FileSystemAccessRule(userOrGroupIdentity, 
                FileSystemRights.FullControl,
                inheriableOnly
                    ? InheritanceFlags.None
                    : InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow);
        }

        /// <summary>
        /// An empty string is rejected with ArgumentNullException just like null. This happens
        /// before the folder is created, so bad input leaves the disk untouched.
        /// </summary>
        public static void SetupNonInheritedPermissionsForIdentities(string folder, string userOrGroupToAllowAccess,
                                                                     string userOrGroupToDenyAccess)
        {
            if (string.IsNullOrEmpty(userOrGroupToAllowAccess))
                throw new ArgumentNullException("userOrGroupToAllowAccess");
            if (string.IsNullOrEmpty(userOrGroupToDenyAccess))
                throw new ArgumentNullException("userOrGroupToDenyAccess");

            CreateFolderIfNecessary(folder);

            var directoryInfo = new DirectoryInfo(folder);
            var directorySecurity = directoryInfo.GetAccessControl();

            // Only explicit rules are listed; inherited ones are excluded. GetAccessRules returns
            // a separate collection, so removing rules from the descriptor does not disturb this
            // loop. RemoveAccessRuleAll drops every rule of that account with the same allow or
            // deny type.
            foreach (FileSystemAccessRule rule in directorySecurity.GetAccessRules(true, false, typeof(NTAccount)).OfType<FileSystemAccessRule>())
            {
                directorySecurity.RemoveAccessRuleAll(rule);
            }
            // Cuts off inherited rules, so after the write the folder holds only the two rules
            // added below.
            directorySecurity.SetAccessRuleProtection(true, false);

            // The identity passed as the one to deny receives an inheritable Read allow rule, not
            // a deny rule. With every other rule removed, this is all it gets from this folder's
            // own ACL.
            directorySecurity.SetAccessRule(new FileSystemAccessRule(userOrGroupToDenyAccess,
                                                                     FileSystemRights.Read,
                                                                     InheritanceFlags.ContainerInherit |
                                                                     InheritanceFlags.ObjectInherit,
                                                                     PropagationFlags.None,
                                                                     AccessControlType.Allow));

            directorySecurity.AddAccessRule(new FileSystemAccessRule(userOrGroupToAllowAccess,
                                                                     FileSystemRights.FullControl,
                                                                     InheritanceFlags.ContainerInherit |
                                                                     InheritanceFlags.ObjectInherit,
                                                                     PropagationFlags.None,
                                                                     AccessControlType.Allow));

            directoryInfo.SetAccessControl(directorySecurity);
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders. An existing folder is left as
        /// it is.
        /// </summary>
        private static void CreateFolderIfNecessary(string folderToProtect)
        {
            if (!Directory.Exists(folderToProtect))
                Directory.CreateDirectory(folderToProtect);
        }
    }
}
