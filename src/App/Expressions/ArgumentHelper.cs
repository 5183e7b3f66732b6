/*
 * Converts raw argument text into a RawArgument and back into text. CreateArgument checks for
 * quotes on the original text, strips the quote characters, then splits off a known prefix.
 * FormatArgument joins an argument's Name and Value with the same dot separator.
 */
using System;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
	internal static class ArgumentHelper
	{
		const string Separator = ".";
		static readonly string[] KnownPrefixes = new[] { "SAMPLETYPE" };

		public static NormeRex.Analysis.Expressions.Arguments.RawArgument CreateArgument(string text, NormeRex.PlugIns.Expressions.ParameterType parameterType, int index)
		{
			// Quoting is checked before Unquote runs, because afterwards the quote marks are gone.
			bool quoted = IsQuoted(text);
			// For example, 'sampletype.abc' gives quoted true, prefix "SAMPLETYPE" and value
			// "abc".
			string value = StripPrefix(Unquote(text), out string prefix);
			return new NormeRex.Analysis.Expressions.Arguments.RawArgument(parameterType, index, prefix, value, quoted);
		}

		static string StripPrefix(string text, out string prefix)
		{
			prefix = null;

			foreach (string knownPrefix in KnownPrefixes)
			{
				string start = knownPrefix + Separator;

				// The match ignores case, but the prefix reported is always the entry as written
				// in KnownPrefixes.
				if (text.StartsWith(start, StringComparison.InvariantCultureIgnoreCase))
				{
					prefix = knownPrefix;
					return text.Substring(start.Length);
				}
			}

			return text;
		}

		static string Unquote(string value)
		{
			// Trim removes any run of either quote character from both ends, whether or not the
			// two ends match.
			return value.Trim('\'', '"');
		}

		static bool IsQuoted(string text)
		{
			return IsEnclosedIn("\"") || IsEnclosedIn("'");

			bool IsEnclosedIn(string quote)
			{
				// A single character such as " both starts and ends with the quote, so length 1 is
				// excluded.
				return text.Length > 1 ? (text.StartsWith(quote) ? text.EndsWith(quote) : false) : false;
			}
		}

		public static string FormatArgument(NormeRex.Analysis.Expressions.Arguments.RawArgument argument)
		{
			// Quote marks are not restored, so 'a.b' text comes back unquoted.
			return string.IsNullOrEmpty(argument.Name) ? argument.Value : argument.Name + Separator + argument.Value;
		}
	}
}
