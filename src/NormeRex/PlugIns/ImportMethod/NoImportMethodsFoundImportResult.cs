/*
 * Failure result with the method set to Custom that carries the caller's message.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Xml;

	[System.Serializable]
	public class NoImportMethodsFoundImportResult : ImportResult
	{
		public NoImportMethodsFoundImportResult(string errorMessage) : base(errorMessage, ImportMethod.Custom)
		{
		}
	}
}
