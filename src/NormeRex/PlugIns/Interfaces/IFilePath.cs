/*
 * Contract for a component that is handed one file path to work with.
 */
namespace NormeRex.PlugIns.Interfaces
{
	public interface IFilePath
	{
		void SetFilePath(string filePath);
	}
}
