using NormeRex.PlugIns.Configuration;

namespace Infrastructure
{
    /// <summary>
    /// Each property opens a named subsection below this product key through the indexer.
    /// </summary>
    internal class MachineMadLocations : RegistryLocation, NormeRex.PlugIns.Configuration.IMachineMADLocation, NormeRex.PlugIns.Configuration.IPrimitiveLocation
    {
        public MachineMadLocations(RegistryAdapter storage, string path) : base(storage, path)
        {
        }

        /// <summary>
        /// Gets scripting settings.
        /// </summary>
        public IPrimitiveLocation Scripting => this["Scripting"];

        /// <summary>
        /// Gets security-related settings.
        /// </summary>
        public IPrimitiveLocation Security => this["Security"];

        /// <summary>
        /// Gets settings related to remote connections.
        /// </summary>
        public IPrimitiveLocation Nivo => this["Nivo"];

        /// <summary>
        /// Gets import methods settings.
        /// </summary>
        public IPrimitiveLocation ImportMethods => this["ImportMethods"];
    }
}
