/*
 * Holds one script compilation error as read-only values: the message, a 1-based line, a 0-based
 * column, and the character offset and length of the span in the source.
 */
namespace NormeRex.Scripting.Validation
{
	public class ScriptCompilationError
	{
		private readonly string _message;
		private readonly int _line;
		private readonly int _column;
		private readonly int _offset;
		private readonly int _length;

		public ScriptCompilationError(string message, int line, int column, int offset, int length)
		{
			_message = message;
			_line = line;
			_column = column;
			_offset = offset;
			_length = length;
		}

		public string Message => _message;

		public int Line => _line;

		public int Column => _column;

		public int Offset => _offset;

		public int Length => _length;

		public override string ToString()
		{
			// The text form shows only the message and line, leaving out column, offset and
			// length.
			return $"{Message} Line: {Line}";
		}
	}
}
