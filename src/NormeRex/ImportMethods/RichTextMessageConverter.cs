namespace NormeRex.ImportMethods
{
	/// <summary>
	/// Turns the plain-text messages of import methods into rich text messages.
	/// </summary>
	internal static class RichTextMessageConverter
	{
		/// <summary>
		/// The text is escaped, so markup characters in a method's message are shown as they are.
		/// </summary>
		public static RichTextMessage ToRichTextMessage(string message)
		{
			return RichTextMessage.CreateEscaped(message);
		}
	}
}
