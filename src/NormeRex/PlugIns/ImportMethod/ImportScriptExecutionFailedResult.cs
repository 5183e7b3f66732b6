/*
 * Failure result for the Script import method that carries the given message.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Xml;

	[System.Serializable]
	public class ImportScriptExecutionFailedResult : ImportResult
	{
		public ImportScriptExecutionFailedResult(string errorMessage) : base(errorMessage, ImportMethod.Script)
		{
		}
	}
}
