/*
 * Marker attribute for any code element, carrying an optional message that defaults to null.
 */
using System;

namespace NormeRex.Data.Helpers
{
	[AttributeUsage(AttributeTargets.All)]
	public class UsedByLegacyPluginsAttribute : Attribute
	{
		public UsedByLegacyPluginsAttribute(string message = null)
		{
			Message = message;
		}

		public string Message { get; }
	}
}
