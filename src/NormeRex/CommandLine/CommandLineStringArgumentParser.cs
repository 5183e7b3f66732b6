/*
 * Expands an argument starting with "@" into more arguments. A subclass turns the text after the
 * marker into a command line. That text is split on unquoted whitespace, surrounding quotes are
 * stripped, empty tokens are dropped, and the rest is fed back through the given
 * ArgumentsOperations into the same model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.CommandLine
{
	/// <summary>Reads the command line to pick up arguments from string</summary>
	/// <seealso cref="CommandLineFileArgumentParser{T}"/>
	public abstract class CommandLineStringArgumentParser<T> : PositionedParserBase<T>
		where T : class
	{
		private const string Key = "@";

		private readonly ArgumentsOperations<T> ArgumentsOperation;

		/// <summary>
		/// Never assigned, so it stays 0 and only the first argument can match.
		/// </summary>
		private readonly int Positional;
		protected abstract string ReadCommandLine(string sourceKey);

		protected CommandLineStringArgumentParser(ArgumentsOperations<T> argumentsOperations)
		{
			ArgumentsOperation = argumentsOperations ?? throw new ArgumentNullException(nameof(argumentsOperations));
		}

		/// <inheritdoc />
		public override int Position => Positional;

		/// <inheritdoc />
		public override bool IsMatch(string argument, int position) => base.IsMatch(argument, position) && (argument?.StartsWith(Key) ?? false);
		public override void Parse(string argument, T parameters)
		{
			var commandLine = ReadCommandLine(RemoveKeyMarker(argument));
			var commandLineParts = TokenizeCommandLine(commandLine);
			// Tokens pass through every parser again, so a first token starting with "@" is
			// expanded in turn.
			ArgumentsOperation.PopulateModel(commandLineParts, parameters);
		}

		private string RemoveKeyMarker(string argument) => RemovePrefixIfPresent(argument, Key);


		private string[] TokenizeCommandLine(string cmdLine) => SplitCommandLine(cmdLine).Select(a => TrimSurroundingQuotes(a.Trim())).Where(a => !string.IsNullOrEmpty(a)).ToArray();

		private IEnumerable<string> SplitCommandLine(string cmdLine)
		{
			if(string.IsNullOrEmpty(cmdLine))
			{
				yield break;
			}

			var quotes = false;
			var startPos = 0;
			for(var pos = 0; pos < cmdLine.Length; ++pos)
			{
				if(cmdLine[pos] == '"')
				{
					quotes = !quotes;
				}

				// Whitespace inside quotes never splits: a "b c" d yields a, "b c", d.
				if(quotes || !char.IsWhiteSpace(cmdLine[pos]))
				{
					continue;
				}

				yield return cmdLine.Substring(startPos, pos - startPos);
				startPos = pos + 1;
			}

			yield return cmdLine.Substring(startPos);
		}
	}
}
