using System.ServiceModel;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <see cref="IAuthenticationControl"/> interface defines service contract with clients and services. 
	/// </summary>
	[ServiceContract(CallbackContract = typeof(IAuthenticationControlCallback),
					SessionMode = SessionMode.Required)]
	public interface IAuthenticationControl: IAuthenticationSync
	{
		/// <summary>
		/// Register clients, identified by session id, as a controller.
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		[OperationContract(IsOneWay = true)]
		void RegisterController(int sessionId);

		/// <summary>
		/// Handles the notification of a client's session changed state. The client call backs are invoked for each registered client with exception to caller client identified by session id.
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		/// <param name="userName">User name </param>
		/// <param name="state">Session changed state</param>
		[OperationContract(IsOneWay = true)]
		void HandleSessionChangedState(int sessionId, string userName, SessionChangedState state);
	}
}
