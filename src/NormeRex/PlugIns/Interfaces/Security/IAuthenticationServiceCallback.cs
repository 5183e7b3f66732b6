using System.ServiceModel;
namespace NormeRex.PlugIns.Interfaces.Security
{
	#region Interface Definition
	/// <summary>
	/// The <see cref="IAuthenticationServiceCallback"/> interface acts as a callback contract with the service, allowing the service to call back client.
	/// </summary>
	[ServiceContract]
	public interface IAuthenticationServiceCallback
	{
		/// <summary>
		/// 'Ping' acts as a default (dummy) call back (mainly from authentication controller thread) to stimulate a client response, avoiding null client call back proxy references.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Ping();

		/// <summary>
		/// <i> 'UserStateChanged'</i> notifies clients of a change in the caller authentication user's SessionChangedState
		/// </summary>
		/// <param name="userName">The user name of the caller user who had just changed state</param>
		/// <param name="changedState">The new session changed state</param>
		[OperationContract(IsOneWay = true)]
		void UserStateChanged(string userName, SessionChangedState changedState);
	}
	#endregion
}
