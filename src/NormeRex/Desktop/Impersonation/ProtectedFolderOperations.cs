using System;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Impersonation
{
    [Serializable]
    public abstract class ProtectedFolderOperations : ImpersonatedFileOperationsBase, IProtectedFolder
    {
        protected ProtectedFolderOperations(IImpersonation impersonation, ILog log, IFolder protectedFolder, ImpersonationAccount securityAccount)
            : base(impersonation, log)
        {
            Folder = protectedFolder ?? throw new ArgumentNullException(nameof(protectedFolder));
            Account = securityAccount ?? throw new ArgumentNullException(nameof(securityAccount));

#if DEBUG
            WriteDebug();
#endif
        }

        public IFolder Folder { get; }
        private ImpersonationAccount Account { get; }

#if DEBUG
        private void WriteDebug()
        {
            var debug = "ProtectedFolderOperations is instantiated with the following properties:\r\n"
                        + $"Folder: {Folder.Path}\r\n"
                        + $"Account: {Account.UserName}";
            Log.Debug(debug);
        }
#endif

        protected override ImpersonationAccount GetImpersonationAccount(string filePath)
        {
            Log.Debug($"ProtectedFolderOperations.GetImpersonationAccount({filePath})");
            var retval = IsInFolder(filePath, Folder.Path) ? Account : ImpersonationAccount.Empty;
            Log.Debug($"Impersonating access to `{filePath}` as `{retval.UserName}`.");
            return retval;
        }

        public void Execute(Action action)
        {
            Log.Debug(GetType().Name + ".Execute(Action)");
            if (action == null) throw new ArgumentNullException(nameof(action));
            Impersonation.Impersonate(Account, action);
        }

        public TResult Execute<TResult>(Func<TResult> func)
        {
            Log.Debug(GetType().Name + ".Execute(Func<TResult>)");
            if (func == null) throw new ArgumentNullException(nameof(func));
            return Impersonation.Impersonate(Account, func);
        }
    }
}
