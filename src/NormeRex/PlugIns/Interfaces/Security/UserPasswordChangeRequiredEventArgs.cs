using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <see cref="UserPasswordChangeRequiredEventArgs"/> class provides a user name and permission of whether continuing to open a session to a user.
	/// </summary>
	public class UserPasswordChangeRequiredEventArgs: EventArgs
	{
		private string m_UserName;
		/// <summary>
		/// Handlers set Cancel to true to stop the session opening; it defaults to false, so
		/// continuing is the default.
		/// </summary>
		private bool m_Cancel;

		/// <summary>
		/// The user name who's password is expired or needs changing
		/// </summary>
		public string UserName
		{
			get { return m_UserName; }
			set { m_UserName = value; }
		}

		/// <summary>
		/// Specify whether to cancel opening a session to the user. True, to cancel opening a session, False to continue, otherwise.
		/// </summary>
		public bool Cancel
		{
			get { return m_Cancel; }
			set { m_Cancel = value; }
		}
	}
}
