using NormeRex.PlugIns.Configuration;

namespace Infrastructure
{
    /// <summary>
    /// Exposes the configured locations of the plug-ins.
    /// </summary>
    internal class PlugInLocations : RegistryLocation, IUserMADLocation, IPrimitiveLocation
    {
        /// <summary>
        /// Set only in the constructor; the properties hand back these same instances on every
        /// call.
        /// </summary>
        private readonly IPrimitiveLocation _analysis;
        private readonly IPrimitiveLocation _explorer;
        private readonly IPrimitiveLocation _layoutEditor;
        private readonly IPrimitiveLocation _qt;

        /// <summary>
        /// Constructs an instance of PlugInLocations.
        /// </summary>
        /// <param name="registryAdapter">RegistryAdapter - from which to get the configuration.</param>
        /// <param name="group">String - Name of a section to treat as a section group.</param>
        public PlugInLocations(RegistryAdapter registryAdapter, string group) : base(registryAdapter, group)
        {
            // Each plug-in location is looked up once here and cached, so later changes to the
            // registry are not seen until a new instance is built.
            _analysis = this["Analysis"];
            _explorer = this["Explorer"];
            _layoutEditor = this["LayoutEditor"];
            _qt = this["QT"];
        }

        /// <summary>
        /// Gets the location of the Analysis Module.
        /// </summary>
        public IPrimitiveLocation Analysis
        {
            get { return _analysis; }
        }

        /// <summary>
        /// Gets the location of the Explorer.
        /// </summary>
        public IPrimitiveLocation Explorer
        {
            get { return _explorer; }
        }

        /// <summary>
        /// Gets the location of the Layout Editor.
        /// </summary>
        public IPrimitiveLocation LayoutEditor
        {
            get { return _layoutEditor; }
        }

        /// <summary>
        /// Gets the QT location.
        /// </summary>
        public IPrimitiveLocation QT
        {
            get { return _qt; }
        }
    }
}
