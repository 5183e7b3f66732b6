using System;
using NormeRex.PlugIns.Interfaces.Security;

namespace UserManagementLibrary.Transactions
{
    /// <summary>
    /// The members of the current <see cref="IUserManagement"/>: the set-up, the reload, the domain and
    /// anonymous names and the log-in events pass straight through to the wrapped instance, as the
    /// capability flags do; reads and updates work on the staged copy.
    /// </summary>
    public partial class TransactionUserManagement
    {
        public void Initialise(string config, bool isAnonymousAllowed, string anonymousUserName = null)
        {
            _originalInstance.Initialise(config, isAnonymousAllowed, anonymousUserName);
            UpdateUserCollectionFromOriginal();
        }

        public void ReloadData()
        {
            _originalInstance.ReloadData();
        }

        public string UserDomainName
        {
            get { return _originalInstance.UserDomainName; }
        }

        public string AnonymousUserName
        {
            get { return _originalInstance.AnonymousUserName; }
        }

        /// <summary>
        /// The staged copy of the user; a user is never added here.
        /// </summary>
        public IUserSettings GetOrAddUserSettings(string userName, bool addToCollection = false)
        {
            return GetUserSettings(userName);
        }

        /// <summary>
        /// A user is not renamed here: the settings name the user to update.
        /// </summary>
        public void UpdateUser(string originalUserName, IUserSettings updatedSettings)
        {
            UpdateUser(updatedSettings);
        }

        public event EventHandler<UserLogInFailedEventArgs> UserLogInFailed
        {
            add { _originalInstance.UserLogInFailed += value; }
            remove { _originalInstance.UserLogInFailed -= value; }
        }

        public event EventHandler<UserPasswordChangeRequiredEventArgs> UserPasswordChangeRequired
        {
            add { _originalInstance.UserPasswordChangeRequired += value; }
            remove { _originalInstance.UserPasswordChangeRequired -= value; }
        }
    }
}
