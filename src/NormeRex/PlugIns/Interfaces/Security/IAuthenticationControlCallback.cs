using System.ServiceModel;
namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <see cref="IAuthenticationControlCallback"/> interface acts as a callback contract with the service, allowing the service to call back client.
	/// </summary>
	[ServiceContract]
	public interface IAuthenticationControlCallback
	{
		/// <summary>
		/// <i> 'ControlRequested'</i> notifies client of a request to perform functions
		/// regarding user authentication
		/// </summary>
		/// <param name="handle"><see cref="ControlHandle"/> indicates the request in particular</param>
		[OperationContract(IsOneWay = true)]
		void ControlRequested(ControlHandle handle);

		/// <summary>
		/// Sends a notification message
		/// </summary>
		/// <param name="message"></param>
		[OperationContract(IsOneWay = true)]
		void MessageReceived(string message);
	}
}
