namespace NormeRex.CommandLine
{
	/// <summary>
	/// Base class for switch-like options, parsing arguments such as `-bd=someValue` or <c>--val="Some Value In Quotes"</c>,
	/// adding the specified <see cref="Key"/> as a prefix in case the value is not empty, or omitting it in case the value
	/// is left empty.
	/// </summary>
	public abstract class StringValueParserBase<T> : KeyedParserBase<T>
		where T : class, new()
	{
		protected abstract void ParseValue(string value, T parameters);

		/// <inheritdoc />
		/// <remarks>
		/// Prefixed strings should be marked <i>final</i>, since they need only remove the <see cref="Key"/> and pass the
		/// arguments on.
		/// </remarks>
		public sealed override void Parse(string argument, T parameters)
		{
			// Key is removed before quotes, so -v="a b" yields a b.
			var value = TrimSurroundingQuotes(RemoveKey(argument));
			ParseValue(value, parameters);
		}
	}
}
