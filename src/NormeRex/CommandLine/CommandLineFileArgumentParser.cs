using System.IO;

namespace NormeRex.CommandLine
{
	/// <summary>Reads the command line to pick up arguments from string</summary>
	/// <seealso cref="CommandLineFileArgumentParser{T}"/>
	public class CommandLineFileArgumentParser<T> : CommandLineStringArgumentParser<T>
		where T : class
	{
		/// <inheritdoc cref="CommandLineStringArgumentParser{T}.CommandLineStringArgumentParser(ArgumentsOperations{T})"/>
		public CommandLineFileArgumentParser(ArgumentsOperations<T> argumentsOperations) : base(argumentsOperations) { }
		/// <summary>
		/// A missing file yields an empty string, which adds no arguments.
		/// </summary>
		protected override string ReadCommandLine(string path) => !File.Exists(path) ? string.Empty : File.ReadAllText(path);
	}
}
