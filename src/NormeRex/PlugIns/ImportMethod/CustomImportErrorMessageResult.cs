/*
 * Failure result for a custom import that carries the given message and sets the method to Custom.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Xml;

	public class CustomImportErrorMessageResult : ImportResult
	{
		public CustomImportErrorMessageResult(string errorMessage) : base(errorMessage, ImportMethod.Custom)
		{
		}
	}
}
