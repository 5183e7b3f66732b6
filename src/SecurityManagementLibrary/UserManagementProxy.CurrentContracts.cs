using System;
using NormeRex.PlugIns.Interfaces.Security;

namespace SecurityManagementLibrary
{
	/// <summary>
	/// The members of the current <see cref="IUserManagement"/> that the proxy hands on to the worker
	/// without an audit entry, as it does its other reads.
	/// </summary>
	partial class UserManagementProxy
	{
		public string UserDomainName
		{
			get { return _workerInstance.UserDomainName; }
		}

		public string AnonymousUserName
		{
			get { return _workerInstance.AnonymousUserName; }
		}

		public void ReloadData()
		{
			_workerInstance.ReloadData();
		}

		public event EventHandler<UserLogInFailedEventArgs> UserLogInFailed
		{
			add { _workerInstance.UserLogInFailed += value; }
			remove { _workerInstance.UserLogInFailed -= value; }
		}

		public event EventHandler<UserPasswordChangeRequiredEventArgs> UserPasswordChangeRequired
		{
			add { _workerInstance.UserPasswordChangeRequired += value; }
			remove { _workerInstance.UserPasswordChangeRequired -= value; }
		}
	}
}
