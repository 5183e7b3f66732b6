namespace NormeRex.PlugIns.Interfaces.Desktop
{
    public interface IAssayDataFolder
    {
        /// <summary>
        /// Call to initialize the data folder
        /// </summary>
        /// <param name="dataRootFolderPath">Path to root folder for data</param>
        void Init(string dataRootFolderPath);
    }
}
