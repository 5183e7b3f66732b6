using System.Runtime.Serialization;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// Values are explicitly numbered from 0 and sent over the wire by DataContract; reordering or
	/// inserting members changes their meaning for peers built against the old order.
	/// </summary>
	[DataContract]
    public enum ControlHandle
	{
		#region Values
		/// <summary>
		/// Request a LogIn dialog to be popped up so to start a session.
		/// </summary>
		[EnumMember]
		RequestLogInUserSession = 0,

		/// <summary>
		/// Request a LogIn as anonymous dialog to be popped to start an anonymous session.
		/// </summary>
		[EnumMember]
		LogInAnonymousSession,

		/// <summary>
		/// Request to resume the user session if the session had just been suspend due to session time-out.
		/// </summary>
		[EnumMember]
		RequestResumeUserSessionOnTimeOut,

		/// <summary>
		/// Request to Logout the user session.
		/// </summary>
		[EnumMember]
		LogOutSession,

		/// <summary>
		/// Indicates the session has just been logged out automatically, due to session time-out.
		/// </summary>
		[EnumMember]
		SessionTimeOutAutoLogOut
		#endregion
    }
}
