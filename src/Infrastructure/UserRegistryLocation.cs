using NormeRex.PlugIns.Configuration;

namespace Infrastructure
{
    /// <summary> This component encapsulates the logic and implementation to read and write
    ///           primitive types properties using the Windows registry. </summary>
    internal class UserRegistryLocation : RegistryLocation, IUserLocation
    {
        private readonly IUserMADLocation       _madLocation;

        public UserRegistryLocation(RegistryAdapter adapter, string path)
            : base(adapter, path)
        {
            // MAD data for the user sits in the "NormeRex Desktop" subfolder beneath the user root
            // path.
            _madLocation    = new PlugInLocations(adapter, CombinePath(path, ProductFolder));
        }

        #region Public properties

        public IUserMADLocation MAD => _madLocation;

        #endregion
    }
}
