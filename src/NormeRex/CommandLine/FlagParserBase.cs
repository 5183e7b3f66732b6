#pragma warning disable 1591 // Missing XML comments

namespace NormeRex.CommandLine
{
	/// <summary>
	/// Base class intended for derivation of <see cref="T:NormeRex.CommandLine.IArgumentParser`1" /> implementations for arguments that
	/// act like flags, i.e. have only one possible value, in this case that the flag is set (otherwise it is usually omitted).
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class FlagParserBase<T> : KeyedParserBase<T>
		where T : class, new()
	{
		protected abstract void FlagParameter(T parameters);

		/// <inheritdoc />
		public override bool IsMatch(string argument, int position) => string.Equals(Key, argument);

		/// <inheritdoc />
		/// <remarks>
		/// Flags should be marked <i>final</i>, since they don't have values, and only one parsing option.
		/// </remarks>
		public sealed override void Parse(string argument, T parameters) => FlagParameter(parameters);

		/// <summary>
		/// Returns the argument or an empty string for flags that are set for serialization purposes
		/// </summary>
		/// <param name="isSet">if set to <c>true</c> [is set].</param>
		protected string BuildFlagArgument(bool isSet) => !isSet ? "" : Key;
	}
}
