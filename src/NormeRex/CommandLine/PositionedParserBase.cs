#pragma warning disable 1591 // Missing XML comments

namespace NormeRex.CommandLine
{
	/// <summary>
	/// Base class intended for derivation of <see cref="T:NormeRex.CommandLine.IArgumentParser`1" /> implementations for arguments that act
	/// as positional parameters, i.e. their meaning/value depends on where in the specified arguments (used as a
	/// name-less list) they appear.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class PositionedParserBase<T> : ArgumentParserBase<T>
		where T : class
	{
		/// <inheritdoc />
		/// <remarks>
		/// Positioned parameters should be marked <i>final</i>, since the only information they require to
		/// determine if they match some argument is their position in the binary being executed.
		/// </remarks>
		public override bool IsMatch(string argument, int position) => position == Position;
	}
}
