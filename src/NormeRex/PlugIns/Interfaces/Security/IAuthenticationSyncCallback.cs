using System.ServiceModel;
namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <see cref="IAuthenticationSyncCallback"/> interface acts as a call back contract (the opposite side of the contract to the <see cref="IAuthenticationSync"/> service contract)
	/// to call back the service, which in turn calls back the Authenication client.
	/// </summary>
	[ServiceContract]
	public interface IAuthenticationSyncCallback
	{
		/// <summary>
		/// 'Ping' acts as dummy (mainly from authentication controller thread) to stimulate a client response, avoiding null client call back proxy references.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Ping();
	}
}
