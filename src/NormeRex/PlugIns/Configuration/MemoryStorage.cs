/*
 * Stores settings in memory, with machine and user trees that are created once per instance and
 * returned by the properties.
 */
using Internal;

namespace NormeRex.PlugIns.Configuration
{
	public class MemoryStorage : IPrimitiveStorage
	{
		private readonly IMachineLocation machine = new MachineLocation();
		private readonly IUserLocation user = new UserLocation();

		public IMachineLocation Machine => this.machine;

		public IUserLocation User => this.user;
	}
}
