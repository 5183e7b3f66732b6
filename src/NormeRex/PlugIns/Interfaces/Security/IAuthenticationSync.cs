using System;
using System.ServiceModel;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <i>IAuthenticationSync</i> interface defines the service contract to perform authentication manipulation. 
	/// Services and client in a distributed session environment use this service contract to perform synchronized
	/// manipulation of authentication service.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required)]
	public interface IAuthenticationSync: IDisposable
	{
		/// <summary>
		/// Resets the inactivity time updated by the inactivity manager to zero in order to reset 
		/// the inactivity time-out. Caller can call this method to reset the session time-out.
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		[OperationContract(IsOneWay = true)]
		void Reset(int sessionId);

		/// <summary>
		/// Ping is a null operation, mostly used to stimulate session time-out manager for a check 
		/// on inactivity time-out. Callers call this method as often as they need so to reset 
		/// the inactivity time-out.
		/// </summary>
		/// <param name="sessionId">A client application's unique sessionId</param>
		[OperationContract(IsOneWay = true)]
		void Ping(int sessionId);

	}
}
