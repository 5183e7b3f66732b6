/*
 * One condensed integrity outcome, either success, warning or error, with a rich-text message.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	public enum IntegrityValidationSummaryType
	{
		Success,
		Warning,
		Error
	}

	public interface IIntegrityValidationSummary
	{
		IntegrityValidationSummaryType Type { get; }

		RichTextMessage ErrorMessage { get; }
	}
}
