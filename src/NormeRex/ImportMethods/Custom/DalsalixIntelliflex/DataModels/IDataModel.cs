/*
 * A column-bound model that is handed each full split data row and keeps its own values from it.
 */
namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels
{
	public interface IDataModel
	{
		string Name { get; }

		void ReadValue(string[] line);
	}
}
