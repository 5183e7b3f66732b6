namespace NormeRex.CommandLine
{
	/// <summary>
	/// Interface for all argument parsers.
	/// </summary>
	/// <typeparam name="T">
	/// The argument type
	/// </typeparam>
	public interface IArgumentParser<in T>
	{
		/// <summary>
		/// Positioned allows for unnamed arguments.
		/// </summary>
		int Position { get; }

		/// <summary>
		/// Determines whether the specified argument matches.
		/// </summary>
		/// <param name="argument">The argument.</param>
		/// <param name="position">The argument position.</param>
		/// <returns><c>true</c> if the specified argument matches; otherwise, <c>false</c>.</returns>
		bool IsMatch(string argument, int position);
		/// <summary>
		/// Parses the specified argument.
		/// </summary>
		/// <param name="argument">The argument.</param>
		/// <param name="parameters">The execution parameters.</param>
		void Parse(string argument, T parameters);
	}

	/// <summary>
	/// Interface for all argument serializers
	/// </summary>
	public interface IArgumentSerializer<in TModel>
	{
		/// <summary>
		/// Position of the argument.
		/// </summary>
		int Position { get; }

		/// <summary>
		/// Converts the model values into string argument. I.e. Unparse
		/// </summary>
		/// <param name="model">The model.</param>
		/// <returns></returns>
		string Serialize(TModel model);
	}
}
