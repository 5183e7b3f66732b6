using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// A console that lives as long as the user's session: it is closed when the user logs out.
	/// </summary>
	public interface IUserSessionConsole
	{
		/// <summary>
		/// Raised once the console has closed; it passes the console itself.
		/// </summary>
		event Action<IUserSessionConsole> Closed;

		/// <summary>
		/// Closes every window the console has open.
		/// </summary>
		void Close();
	}
}
