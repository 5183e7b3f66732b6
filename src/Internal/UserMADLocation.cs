/*
 * Keeps the user MAD settings branch in memory. It holds its own values plus four fixed child
 * stores, Analysis, Explorer, LayoutEditor and QT, each created with the object; these are
 * separate from the indexer's lazily made sub-locations, so this["QT"] returns a different store
 * than QT.
 */
using NormeRex.PlugIns.Configuration;

namespace Internal
{
    internal class UserMADLocation : MemoryLocation, IUserMADLocation, IPrimitiveLocation
    {
        private readonly IPrimitiveLocation analysis = new MemoryLocation();
        private readonly IPrimitiveLocation explorer = new MemoryLocation();
        private readonly IPrimitiveLocation layoutEditor = new MemoryLocation();
        private readonly IPrimitiveLocation qt = new MemoryLocation();

        public UserMADLocation()
        {
        }

        public IPrimitiveLocation Analysis => this.analysis;

        public IPrimitiveLocation Explorer => this.explorer;

        public IPrimitiveLocation LayoutEditor => this.layoutEditor;

        public IPrimitiveLocation QT => this.qt;
    }
}
