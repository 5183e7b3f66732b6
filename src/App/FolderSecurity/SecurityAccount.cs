/*
 * Reports the current user's sign-in state from a security manager client and treats a disabled
 * security manager as not signed in.
 */
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Configuration;

namespace App.FolderSecurity
{
    internal class SecurityAccount : IAccount
    {
        private readonly ISecurityManagerClient security;

        public SecurityAccount(ISecurityManagerClient security)
        {
            this.security = security ?? throw new System.ArgumentNullException(nameof(security));
        }

        private ISecurityManagerClient Security => security;

        public bool IsAuthenticated
        {
            get
            {
                if (Security.IsEnabled)
                {
                    return Security.IsLoggedIn;
                }

                return false;
            }
        }

        public string Name
        {
            get
            {
                // Returns null rather than a name when security is off or nobody is signed in.
                if (!IsAuthenticated)
                {
                    return null;
                }

                return Security.LoggedInUserName;
            }
        }
    }
}
