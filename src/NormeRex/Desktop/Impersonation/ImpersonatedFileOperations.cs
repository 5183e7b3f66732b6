using System;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Impersonation
{
    [Serializable]
    public class ImpersonatedFileOperations : ImpersonatedFileOperationsBase
    {
        public ImpersonatedFileOperations(SecurityConfiguration security, IImpersonation impersonation, ILog log) : base(impersonation, log)
        {
            if (security == null) throw new ArgumentNullException(nameof(security));

            IsEnabled = security.Enable;
            ResolvedRootFolder = security.Enable && !security.DataFolder.IsUserDefault() ? security.DataFolder.Path : string.Empty;
            ResolvedApprovedFolder = security.Enable && security.ApprovedImport.Enabled ? security.ApprovedImport.Folder : string.Empty;

            AssayDataImpersonation = security.GetDataFolderImpersonationAccount();
            ApprovedFolderImpersonation = security.ApprovedImport.GetImpersonationAccount();
            SelfImpersonation = ImpersonationAccount.Empty;

#if DEBUG
            WriteDebug();
#endif
        }

        private bool IsEnabled { get; }
        private string ResolvedRootFolder { get; }
        private string ResolvedApprovedFolder { get; }
        private ImpersonationAccount SelfImpersonation { get; }
        private ImpersonationAccount AssayDataImpersonation { get; }
        private ImpersonationAccount ApprovedFolderImpersonation { get; }

#if DEBUG
        private void WriteDebug()
        {
            var debug = "ImpersonatedFileOperations is instantiated with the following properties:\r\n"
                        + $"{nameof(IsEnabled)}: {IsEnabled}\r\n"
                        + $"ResolvedRootFolder: {ResolvedRootFolder}\r\n"
                        + $"ResolvedApprovedFolder: {ResolvedApprovedFolder}\r\n"
                        + $"AssayDataImpersonation: {AssayDataImpersonation.UserName}\r\n"
                        + $"ApprovedFolderImpersonation: {ApprovedFolderImpersonation.UserName}";
            Log.Debug(debug);
        }
#endif

        protected override ImpersonationAccount GetImpersonationAccount(string filePath)
        {
            Log.Debug($"ImpersonatedFileOperations.GetImpersonationAccount({filePath})");
            if (!IsEnabled || string.IsNullOrEmpty(filePath)) return SelfImpersonation;

            if (!string.IsNullOrEmpty(ResolvedRootFolder)) {
                if (IsInFolder(filePath, ResolvedRootFolder)) return AssayDataImpersonation;
            }
            if (!string.IsNullOrEmpty(ResolvedApprovedFolder)) {
                if (IsInFolder(filePath, ResolvedApprovedFolder)) return ApprovedFolderImpersonation;
            }

            return SelfImpersonation;
        }
    }
}
