/*
 * Exposes the inherited protected-folder operations through the manager-folder interface; this
 * class adds no members of its own.
 */
using NormeRex.Desktop.Impersonation;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using System;

namespace NormeRex.Security.Impersonation
{
    [Serializable]
    internal class ManagerFolderOperations : ProtectedFolderOperations, IProtectedManagerFolder
    {
        /// <summary>
        /// Passes each argument unchanged to the base constructor, which takes them in a different
        /// order: impersonation, log, folder, account.
        /// </summary>
        public ManagerFolderOperations(
            IImpersonation impersonation,
            IFolder folder,
            ImpersonationAccount account,
            ILog log) 
            : base(impersonation, log, folder, account)
        { }
    }
}
