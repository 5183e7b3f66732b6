using System.Runtime.Serialization;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <see cref="UserState"/> class stores current represents a user's current state.
	/// </summary>
	[DataContract]
	public class UserState
	{
		private string m_UserName;
		private bool m_IsSessionSuspended;

		/// <summary>
		/// State is fixed at construction; the setters are private, so a received instance cannot
		/// be altered by callers.
		/// </summary>
		public UserState(string userName, bool isSessionSuspended)
		{
			this.UserName = userName;
			IsSuspended = isSessionSuspended;
		}

		/// <summary>
		/// User's name
		/// </summary>
		[DataMember]
		public string UserName
		{
			get { return m_UserName; }
			// The private setter still lets the DataContract serializer restore the value, since
			// it is marked as a DataMember.
			private set { m_UserName = value; }
		}

		/// <summary>
		/// Indicates whether the user's session is currently suspended. True, if session is suspended, otherwise, false.
		/// </summary>
		[DataMember]
		public bool IsSuspended
		{
			get { return m_IsSessionSuspended; }
			private set { m_IsSessionSuspended = value; }
		}

		public override string ToString()
		{
			// Doubled braces escape literal braces in string.Format, giving output such as
			// "{UserName: bob; IsSessionSuspended: False.}".
			return string.Format("{{UserName: {0}; IsSessionSuspended: {1}.}}", UserName, IsSuspended);
		}
	}
}
