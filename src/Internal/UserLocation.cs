/*
 * Keeps user-scope settings in memory, storing its own values through MemoryLocation and exposing
 * one fixed child, MAD, built as a UserMADLocation.
 */
using NormeRex.PlugIns.Configuration;

namespace Internal
{
    internal class UserLocation : MemoryLocation, IUserLocation, IPrimitiveLocation
    {
        private readonly IUserMADLocation mad = new UserMADLocation();

        public UserLocation()
        {
        }

        public IUserMADLocation MAD => this.mad;
    }
}
