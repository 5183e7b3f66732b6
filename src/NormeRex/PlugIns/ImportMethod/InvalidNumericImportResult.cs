/*
 * Failure result that adds nothing to ImportResult beyond its type.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Xml;

	public class InvalidNumericImportResult : ImportResult
	{
		public InvalidNumericImportResult(string errorMessage, ImportMethod method) : base(errorMessage, method)
		{

		}
	}
}
