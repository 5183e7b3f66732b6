/*
 * Failure result with the caller's message and method, told apart from ImportResult only by its
 * type.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Xml;

	[System.Serializable]
	public class IncompatibleFileForRestrictedImportResult : ImportResult
	{
		public IncompatibleFileForRestrictedImportResult(string errorMessage, ImportMethod importMethod) : base(errorMessage, importMethod)
		{
		}
	}
}
