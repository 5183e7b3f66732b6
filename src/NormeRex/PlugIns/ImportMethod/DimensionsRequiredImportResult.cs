/*
 * Failure result that adds nothing to ImportResult, so only its type tells callers the cause.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Xml;

	public class DimensionsRequiredImportResult : ImportResult
	{
		public DimensionsRequiredImportResult(string errorMessage, ImportMethod method) : base(errorMessage, method)
		{

		}
	}
}
