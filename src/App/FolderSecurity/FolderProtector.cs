/*
 * Specialises the protector for a folder. It loads the folder's access control list on
 * construction and gives new rules container and object inheritance, so they can reach subfolders
 * and files.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using NormeRex.PlugIns.Logging;

namespace App.FolderSecurity
{
    internal sealed class FolderProtector : FileSystemProtector<DirectoryInfo, DirectorySecurity>
    {
        public FolderProtector(DirectoryInfo info, ILog log) : base(info, log)
        {
            FileSystemInfo = info;
            LoadSecurity();
        }

        protected override IEnumerable<PropagationFlags> GetPropagationFlags()
        {
            // This rule applies to descendants only, not to the folder itself.
            yield return PropagationFlags.InheritOnly;
            // This rule applies to the folder and its immediate children without passing further
            // down, so each identity gets two rules.
            yield return PropagationFlags.NoPropagateInherit;
        }

        protected override InheritanceFlags InheritanceMode => InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;

        protected override void LoadSecurity()
        {
            Log.Trace(string.Format("{0}[{1}].{2}()", GetType(), FileSystemInfo.Name, "LoadSecurity"), ExceptionHolder.LastException);
            Security = FileSystemInfo.GetAccessControl();
        }

        protected override void SaveSecurity()
        {
            Log.Trace(string.Format("{0}[{1}].{2}()", GetType(), FileSystemInfo.Name, "SaveSecurity"), ExceptionHolder.LastException);
            FileSystemInfo.SetAccessControl(Security);
        }

        ~FolderProtector()
        {
            // Saves pending edits if Dispose was never called.
            ReleaseResources();
        }
    }
}
