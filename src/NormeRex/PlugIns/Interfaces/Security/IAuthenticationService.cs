using System.ServiceModel;

namespace NormeRex.PlugIns.Interfaces.Security
{
	#region Interface Definition
	/// <summary>
	/// The <see cref="IAuthenticationService"/> interface defines service contract with clients and services. 
	/// </summary>
	[ServiceContract(CallbackContract = typeof(IAuthenticationServiceCallback),
					SessionMode = SessionMode.Required)]
	public interface IAuthenticationService: IAuthenticationSync
	{
		/// <summary>
		/// Register a client identified by a unique name, for call back, then returns a <see cref="UserState"/> instance.
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		/// <returns>The userName that is operating in the session and indicates whether the session is currently suspended</returns>
		[OperationContract(IsOneWay = false)]
		UserState     RegisterClient(int sessionId);

		/// <summary>
		/// Unregister a client from registered clients pool
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		[OperationContract(IsOneWay = true)]
		void UnregisterClient(int sessionId);
	 
		/// <summary>
		/// Called when a client requests to log in the system.
		/// Raise an event to call back handlers registered for permission to autoLog
		/// If permitted, search the registered clients for an active authentication process, if found, resume it, otherwise, create an authentication process.
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		/// <param name="anonymous">If true, log in as the anonymous user, else continue with normal processing.</param>
		[OperationContract(IsOneWay = true)]
		void RequestLogIn(int sessionId, bool anonymous);

		/// <summary>
		/// Called when a client requests an automatic session log in
		/// Then search for a registered client that is in process of authenticating
		/// The process that matches is sent message to authenticate and log in by user's name and password
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		/// <param name="userName">The person's name to log in the session</param>
		/// <param name="password">The password to be authenticated</param>
		[OperationContract(IsOneWay = true)]
		void RequestAutoLogIn(int sessionId, string userName, string password);

		/// <summary>
		/// Log out the current user session for a client identified by a unique session id.
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		[OperationContract(IsOneWay = true)]
		void LogOut(int sessionId);

		/// <summary>
		/// Resets the session time-out interval of a user session, overriding the interval as specified in the default service configuration for the current sesssion time-out
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		/// <param name="interval">The time interval overriding current session time-out</param>
		[OperationContract(IsOneWay = true)]
		void UpdateInterval(int sessionId, int interval);

	}
	#endregion
}
