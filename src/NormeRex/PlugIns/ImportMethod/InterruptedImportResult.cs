/*
 * Failure result with the given rich-text message and the method set to None.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data.Xml;

	public class InterruptedImportResult : ImportResult
	{
		public InterruptedImportResult(RichTextMessage errorMessage) : base(errorMessage, ImportMethod.None)
		{
		}
	}
}
