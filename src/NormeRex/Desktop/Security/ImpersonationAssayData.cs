using System;
using NormeRex.Desktop.Impersonation;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// Runs file work on the protected assay data folder under the account that folder is written
    /// under; an empty account runs it as the current user.
    /// </summary>
    public class ImpersonationAssayData
    {
        private readonly ImpersonationAccount account;
        private readonly IImpersonation impersonation = new NativeImpersonation();

        public ImpersonationAssayData(ImpersonationAccount account)
        {
            this.account = account ?? throw new ArgumentNullException(nameof(account));
        }

        public object Impersonate(Delegate d, params object[] args)
        {
            return this.impersonation.Impersonate(this.account, d, args);
        }
    }
}
