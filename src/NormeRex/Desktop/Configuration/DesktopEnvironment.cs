/*
 * Holds the current user's account, which starts as an anonymous account until RegisterAccount
 * replaces it; passing null is rejected with ArgumentNullException.
 */
using System;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Configuration
{
    public class DesktopEnvironment : IEnvironment
    {
        public DesktopEnvironment()
        {
            CurrentAccount = new AnonymousAccount();
        }

        public IAccount CurrentAccount { get; private set; }

        public void RegisterAccount(IAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            CurrentAccount = account;
        }
    }
}
