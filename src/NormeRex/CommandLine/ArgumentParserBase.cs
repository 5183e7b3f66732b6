using System;

namespace NormeRex.CommandLine
{
	/// <summary>
	/// Base class from which all argument parsers should inherit for all <see cref="T:NormeRex.CommandLine.ArgumentsOperations`1" />
	/// derived classes to be able to use the parsers.
	/// </summary>
	/// <typeparam name="T">
	/// Argument type
	/// </typeparam>
	public abstract class ArgumentParserBase<T> : IArgumentParser<T>
		where T : class
	{
		private const char Quote = '"';
		public abstract bool IsMatch(string argument, int position);
		public abstract void Parse(string argument, T parameters);

		protected ArgumentParserBase()
		{
		}

		/// <summary>
		/// Default position sorts unpositioned parsers after positioned ones.
		/// </summary>
		private readonly int Positional = int.MaxValue;

		/// <inheritdoc />
		public virtual int Position => Positional;

		/// <summary>
		/// Removes any surrounding quotation marks.
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		protected string TrimSurroundingQuotes(string input) =>
			!string.IsNullOrEmpty(input) && input.Length >= 2 && input[0] == Quote && input[input.Length - 1] == Quote
				? input.Substring(1, input.Length - 2)
				: input;

		/// <summary>
		/// Strips key from the end of value and reports whether it was there; null or empty value
		/// gives false.
		/// </summary>
		protected bool TrimTrailingFlag(string key, ref string value)
		{
			if(string.IsNullOrEmpty(value) || !value.EndsWith(key))
			{
				return false;
			}

			value = value.Substring(0, value.Length - key.Length);
			return true;
		}

		/// <summary>
		/// Removes prefix if present.
		/// </summary>
		/// <param name="argument">The argument.</param>
		/// <param name="prefix">Prefix key to remove.</param>
		/// <returns></returns>
		protected string RemovePrefixIfPresent(string argument, string prefix) => argument != null && argument.StartsWith(prefix) ? argument.Substring(prefix.Length) : argument;

		/// <summary>
		/// Returns the string built by prepending specified key to the value, returning empty string if the text is missing.
		/// </summary>
		/// <param name="value">The value.</param>
		protected virtual string BuildArgumentIfNonEmptyValue(string value) => !string.IsNullOrEmpty(value) ? EnQuote(value ?? "") : "";

		/// <summary>
		/// Returns the string wrapped with double quotes
		/// </summary>
		/// <param name="value">The value to quote</param>
		protected string EnQuote(string value) => "\"" + value + "\"";
	}
}
