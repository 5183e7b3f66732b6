namespace NormeRex.Common
{
    /// <summary>
    /// A temporary folder of one instance, and the paths of new temporary files in it.
    /// </summary>
    public interface ITemporaryPathManager
    {
        string TemporaryInstanceDirectory { get; }

        string GenerateTemporaryFilePath(string fileExtension, string subDirectory = null);
    }
}
