/*
 * Specialises the protector for a single file: new rules apply to the file alone, and its access
 * control list is read on construction and written back on save or finalization.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using NormeRex.PlugIns.Logging;

namespace App.FolderSecurity
{
    internal sealed class FileProtector : FileSystemProtector<FileInfo, FileSecurity>
    {
        public FileProtector(FileInfo info, ILog log) : base(info, log)
        {
            FileSystemInfo = info ?? throw new System.ArgumentNullException(nameof(info));
            // Fills Security, which every public method of the base class needs before it runs.
            LoadSecurity();
        }

        ~FileProtector()
        {
            ReleaseResources();
        }

        protected override IEnumerable<PropagationFlags> GetPropagationFlags()
        {
            // One rule per identity, with nothing for descendants.
            yield return PropagationFlags.None;
        }

        protected override InheritanceFlags InheritanceMode => InheritanceFlags.None;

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
    }
}
