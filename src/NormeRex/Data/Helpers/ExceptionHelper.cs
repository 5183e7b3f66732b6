/*
 * Joins an exception's message with the messages of its inner exceptions, outermost first,
 * separated by spaces.
 */
using System;

namespace NormeRex.Data.Helpers
{
	public static class ExceptionHelper
	{
		public static string FormatInnerExceptionsMessage(this Exception exception)
		{
			if (exception == null) return string.Empty;

			// Recursion stops at a null inner exception; its empty text leaves a trailing space
			// that TrimEnd removes.
			var exceptionMessage = $"{exception.Message} {FormatInnerExceptionsMessage(exception.InnerException)}".TrimEnd();

			return exceptionMessage;
		}
	}
}
