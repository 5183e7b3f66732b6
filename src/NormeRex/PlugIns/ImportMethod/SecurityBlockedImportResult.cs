/*
 * Failure result with the method set to None that carries the given message.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Xml;

	public class SecurityBlockedImportResult : ImportResult
	{
		public SecurityBlockedImportResult(string errorMessage) : base(errorMessage, ImportMethod.None)
		{
		}
	}
}
