using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <see cref="UserStateChangedEventArgs"/> class provides the caller user name and the session changed state.
	/// </summary>
	public class UserStateChangedEventArgs: EventArgs
	{
		private readonly string m_UserName;
		private readonly SessionChangedState m_State;

		/// <summary>
		/// Values are captured once and exposed read-only, so every handler sees the same user name
		/// and state.
		/// </summary>
		public UserStateChangedEventArgs(string userName, SessionChangedState state)
		{
			m_UserName = userName;
			m_State = state;
		}

		/// <summary>
		/// The caller user name
		/// </summary>
		public string UserName
		{
			get { return m_UserName; }
		}

		/// <summary>
		/// The session changed state
		/// </summary>
		public SessionChangedState SessionState
		{
			// The property is named SessionState, but it returns the changed state passed to the
			// constructor.
			get { return m_State; }
		}
	}
}
