/*
 * Writes objects to a file and reads them back, with SerializeToFile reporting success as a bool.
 */
namespace NormeRex.PlugIns.Interfaces
{
    public interface IFileSerializer
    {
        bool SerializeToFile<T>(T dataToSerialize, string filePathOutput);

        T DeserializeFile<T>(string filePath, bool suppressErrors);
    }
}
