/*
 * Wraps one file's or folder's access control list so it can be edited in memory and written back.
 * A subclass supplies how the list is read and written and which inheritance and propagation flags
 * new rules carry, and it must load the list into Security before any public method runs. Open
 * strips explicit rules, Close and Refresh turn inheritance from the parent on or off, Revoke and
 * Authorize add allow rules for full control or read, and Grant changes the owner. Only Grant
 * writes at once; other edits reach disk when Dispose or a finalizer saves the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;
using ProcessPrivileges;

namespace App.FolderSecurity
{
    internal abstract class FileSystemProtector<TInfo, TSecurity>
        : ISession, IDisposable where TInfo : FileSystemInfo where TSecurity : FileSystemSecurity
    {
        /// <summary>
        /// Lets AddAccessRules build full-control or read rules through one loop; only the rights
        /// differ, and the flags come from the subclass.
        /// </summary>
        private delegate FileSystemAccessRule AccessRuleFactory(IdentityReference identity, PropagationFlags propagation);

        /// <summary>
        /// Set by Dispose, so a second call writes nothing.
        /// </summary>
        private bool disposed;
        private TInfo fileSystemInfo;
        private TSecurity security;
        private readonly ILog log;

        protected abstract InheritanceFlags InheritanceMode { get; }

        protected abstract IEnumerable<PropagationFlags> GetPropagationFlags();

        protected abstract void LoadSecurity();

        protected abstract void SaveSecurity();

        protected FileSystemProtector(TInfo info, ILog log)
        {
            FileSystemInfo = info ?? throw new ArgumentNullException(nameof(info));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        protected TInfo FileSystemInfo
        {
            get => fileSystemInfo;
            set => fileSystemInfo = value;
        }

        protected TSecurity Security
        {
            get => security;
            set => security = value;
        }

        protected ILog Log => log;

        public void Open()
        {
            Log.Trace(
                string.Format("{0}[{1}].{2}()", GetType(), FileSystemInfo.Name, "ClearExplicitRules"),
                ExceptionHolder.LastException);

            // Takes explicit rules only (inherited ones are excluded), with identities as SIDs.
            // RemoveAccessRuleAll drops every rule with the same identity and allow or deny type,
            // so afterwards only inherited entries remain.
            foreach (var existingRules in Security.GetAccessRules(true, false, typeof(SecurityIdentifier)).OfType<FileSystemAccessRule>())
            {
                Security.RemoveAccessRuleAll(existingRules);
            }
        }

        public void Close()
        {
            Log.Trace(
                string.Format("{0}[{1}].{2}()", GetType(), FileSystemInfo.Name, "EnableInheritance"),
                ExceptionHolder.LastException);

            // Unprotects the list so the parent's inheritable rules flow in again;
            // preserveInheritance has no effect when isProtected is false.
            Security.SetAccessRuleProtection(isProtected: false, preserveInheritance: false);
        }

        public void Refresh()
        {
            Log.Trace(
                string.Format("{0}[{1}].{2}()", GetType(), FileSystemInfo.Name, "DisableInheritance"),
                ExceptionHolder.LastException);

            // Blocks inheritance from the parent, and because preserveInheritance is false it
            // drops inherited entries instead of copying them as explicit ones.
            Security.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
        }

        public void Grant(ISecurityIdentity identity)
        {
            Log.Trace(
                string.Format("{0}[{1}].{2}({3})", GetType(), FileSystemInfo.Name, "SetOwnership", identity?.Id),
                ExceptionHolder.LastException);

            if (identity == null)
            {
                return;
            }

            // Setting an owner other than the caller needs the TakeOwnership and Restore
            // privileges. They stay enabled only for this block.
            using (
                new PrivilegeEnabler(
                    Process.GetCurrentProcess(),
                    Privilege.TakeOwnership,
                    Privilege.Restore))
            {
                // Id is parsed into a SID, so a malformed value throws before anything is saved.
                // Saving straight away and then reloading keeps Security matching what was stored,
                // including the new owner.
                Security.SetOwner(new SecurityIdentifier(identity.Id));
                SaveSecurity();
                LoadSecurity();
            }
        }

        public void Revoke(ISecurityIdentity identity)
        {
            Log.Trace(
                 string.Format("{0}[{1}].{2}({3})", GetType(), FileSystemInfo.Name, "AllowFullControl", identity),
                 ExceptionHolder.LastException);

            if (identity == null)
            {
                return;
            }

            AddAccessRules(CreateFullControlRule, identity);
        }

        public void Authorize(ISecurityIdentity identity)
        {
            Log.Trace(
                 string.Format("{0}[{1}].{2}({3})", GetType(), FileSystemInfo.Name, "AllowReadAccess", identity),
                 ExceptionHolder.LastException);

            if (identity == null)
            {
                return;
            }

            AddAccessRules(CreateReadRule, identity);
        }

        private void AddAccessRules(AccessRuleFactory ruleFactory, ISecurityIdentity identity)
        {
            // Adds one rule per flag the subclass yields: one for a file, two for a folder.
            var securityIdentifier = ToSecurityIdentifier(identity);

            foreach (var propagationFlag in GetPropagationFlags())
            {
                Security.AddAccessRule(ruleFactory(securityIdentifier, propagationFlag));
            }
        }

        private FileSystemAccessRule CreateFullControlRule(IdentityReference identity, PropagationFlags propagation)
        {
            return new FileSystemAccessRule(
                identity,
                FileSystemRights.FullControl,
                InheritanceMode,
                propagation,
                AccessControlType.Allow);
        }

        private FileSystemAccessRule CreateReadRule(IdentityReference identity, PropagationFlags propagation)
        {
            return new FileSystemAccessRule(
                identity,
                FileSystemRights.Read,
                InheritanceMode,
                propagation,
                AccessControlType.Allow);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            // The flag is set before saving, so a failed save still leaves the object marked
            // disposed, and SuppressFinalize means the finalizer will not retry it. Unlike the
            // finalizer path, an exception from SaveSecurity here reaches the caller.
            disposed = true;
            GC.SuppressFinalize(this);
            SaveSecurity();
        }

        protected void ReleaseResources()
        {
            // Both subclass finalizers call this to save whatever edits are still pending.
            TrySaveSecurity();
        }

        /// <summary>
        /// Errors are logged and swallowed, because this runs from finalizers, where an
        /// exception must not escape.
        /// </summary>
        private void TrySaveSecurity()
        {
            try
            {
                SaveSecurity();
            }
            catch (Exception ex)
            {
                Log.Error(
                    "Failed to apply security settings for " + FileSystemInfo.Name + ".",
                    ex);
            }
        }

        private static SecurityIdentifier ToSecurityIdentifier(ISecurityIdentity identity)
        {
            // Parses Id the same way as Grant does, so a malformed Id throws here too.
            return new SecurityIdentifier(identity.Id);
        }
    }
}
