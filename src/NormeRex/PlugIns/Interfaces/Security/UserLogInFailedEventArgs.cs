using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <see cref="UserLogInFailedEventArgs"/> class provides the user name who failed to log in, the reason why the log in had failed.
	/// </summary>
	public class UserLogInFailedEventArgs: EventArgs
	{
		/// <summary>
		/// All members are settable with no constructor, so a raiser fills them after creation; any
		/// left unset stay null or false.
		/// </summary>
		private string m_UserName;
		private string m_ErrorMessage;
		private bool m_IsLockedOut;

		/// <summary>
		/// The failed log in user name.
		/// </summary>
		public string UserName
		{
			get { return m_UserName; }
			set { m_UserName = value; }
		}

		public string ErrorMessage
		{
			get { return m_ErrorMessage; }
			set { m_ErrorMessage = value; }
		}

		public bool IsLockedOut
		{
			get { return m_IsLockedOut; }
			set { m_IsLockedOut = value;}
		}
	}
}
