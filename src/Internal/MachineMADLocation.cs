/*
 * Keeps the machine MAD settings branch in memory. Values set directly go to the inherited
 * MemoryLocation store, while Scripting, Security, Nivo and ImportMethods are four separate
 * MemoryLocation instances created with the object; these are not the indexer's lazily made
 * children, so this["Nivo"] returns a different store than Nivo.
 */
using NormeRex.PlugIns.Configuration;

namespace Internal
{
    internal class MachineMADLocation : MemoryLocation, IMachineMADLocation, IPrimitiveLocation
    {
        private readonly IPrimitiveLocation scripting = new MemoryLocation();
        private readonly IPrimitiveLocation security = new MemoryLocation();
        private readonly IPrimitiveLocation nivo = new MemoryLocation();
        private readonly IPrimitiveLocation importMethods = new MemoryLocation();

        public MachineMADLocation()
        {
        }

        public IPrimitiveLocation Scripting => this.scripting;

        public IPrimitiveLocation Security => this.security;

        public IPrimitiveLocation Nivo => this.nivo;

        public IPrimitiveLocation ImportMethods => this.importMethods;
    }
}
