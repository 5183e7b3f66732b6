using System.Runtime.Serialization;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <see cref="SessionChangedState"/> enumeration defines all possible undertaking of session state changed.
	/// </summary>
	[DataContract]
	public enum SessionChangedState
	{
		/// <summary>
		/// Indicates all user's logged in sessions were suspended as the user had just changed password.
		/// </summary>
		[EnumMember]
		SessionUnauthenticated,

		/// <summary>
		/// Indicates a user had just logged in to the <i>NormeRex</i> session.
		/// </summary>
		[EnumMember]
		LoggedInToSession,

		/// <summary>
		/// Indicates a user's session had just been suspended.
		/// </summary>
		[EnumMember]
		SessionSuspended,

		/// <summary>
		/// Indicates a user's session had just been resumed.
		/// </summary>
		[EnumMember]
		SessionResumed,

		/// <summary>
		/// Indicates a user had just logged out the <i>NormeRex</i> session.
		/// </summary>
		[EnumMember]
		LoggedOutFromSession,

		/// <summary>
		/// Indicates a user's session had just been automatically log out by the session time-out protocol.
		/// </summary>
		[EnumMember]
		SessionAutoLogOutTimeOut
	}
}
