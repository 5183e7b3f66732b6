/*
 * Keeps machine-scope settings in memory. Its own values go to the inherited MemoryLocation store,
 * and FolderPoll and MAD are fixed child locations created with the object and kept for its
 * lifetime.
 */
using NormeRex.PlugIns.Configuration;

namespace Internal
{
    internal class MachineLocation : MemoryLocation, IMachineLocation, IPrimitiveLocation
    {
        private readonly IPrimitiveLocation folderPoll = new MemoryLocation();
        private readonly IMachineMADLocation mad = new MachineMADLocation();

        public MachineLocation()
        {
        }

        public IPrimitiveLocation FolderPoll => this.folderPoll;

        public IMachineMADLocation MAD => this.mad;
    }
}
