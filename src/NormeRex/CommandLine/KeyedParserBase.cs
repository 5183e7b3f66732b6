using System;

#pragma warning disable 1591 // Missing XML comments

namespace NormeRex.CommandLine
{
	/// <summary>
	/// Base class intended for derivation of <see cref="T:NormeRex.CommandLine.IArgumentParser`1" /> implementations to simplify implementations
	/// for arguments that must start with a special string value, i.e. a <i>key</i>.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class KeyedParserBase<T> : ArgumentParserBase<T>
		where T : class
	{
		protected abstract string Key { get; }
		/// <summary>
		/// Key comparison ignores case, but RemoveKey strips the prefix case-sensitively.
		/// </summary>
		public override bool IsMatch(string argument, int position) =>
			argument?.StartsWith(Key, StringComparison.OrdinalIgnoreCase) ?? false;

		protected string RemoveKey(string argument) => RemovePrefixIfPresent(argument, Key);
		/// <summary>
		/// Unlike the base, the key goes inside the quotes, e.g. key "-o=" and value "x" give
		/// "-o=x" in quotes.
		/// </summary>
		protected override string BuildArgumentIfNonEmptyValue(string value) => !string.IsNullOrEmpty(value) ? EnQuote(Key + value) : "";
	}
}
