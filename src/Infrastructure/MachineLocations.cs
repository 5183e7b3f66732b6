/*
 * Exposes machine-wide registry settings as a tree: this object reads at the installation path
 * itself, while FolderPoll and MAD return child locations built once in the constructor under that
 * same path.
 */
using NormeRex.PlugIns.Configuration;

namespace Infrastructure
{
    internal class MachineLocations : RegistryLocation, NormeRex.PlugIns.Configuration.IMachineLocation, NormeRex.PlugIns.Configuration.IPrimitiveLocation
    {
		const string productName = "Folder Poll";

        readonly IPrimitiveLocation folderPoll;
        readonly IMachineMADLocation mad;

        public MachineLocations(RegistryAdapter storage, string installationPath) : base(storage, installationPath)
        {
            // The Folder Poll key sits directly under the installation path, joined with "Folder
            // Poll".
            folderPoll = new RegistryLocation(storage, CombinePath(installationPath, productName));
            mad = new MachineMadLocations(storage, CombinePath(installationPath, ProductFolder));
		}

        /// <summary>
        /// Gets FolderPoll locations.
        /// </summary>
        public IPrimitiveLocation FolderPoll => folderPoll;

        /// <summary>
        /// Gets MAD locations.
        /// </summary>
        public IMachineMADLocation MAD => mad;
    }
}
