/*
 * Converts a RichTextMessage to plain text by using its explicit string cast.
 */
namespace Common
{
	internal sealed class RichTextMessageConverter
	{
		internal static string ToMessageText(global::NormeRex.RichTextMessage message)
		{
			return (string)message;
		}
	}
}
