/*
 * Represents a diagnostic marker as an AvalonEdit text segment over a document range. It carries
 * the source line and column, a tooltip and a color. Instances come only from the two factories:
 * errors are red with IsError true, warnings are blue with IsError false.
 */
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace NormeRex.Scripting.Ui.Services;

public sealed class TextMarker : TextSegment
{
	public static TextMarker CreateError(string toolTip, int startOffset, int length, int line, int column)
	{
		return new TextMarker(toolTip, startOffset, length, line, column, true, Colors.Red);
	}

	public static TextMarker CreateWarning(string toolTip, int startOffset, int length, int line, int column)
	{
		return new TextMarker(toolTip, startOffset, length, line, column, false, Colors.Blue);
	}

	private TextMarker(string toolTip, int startOffset, int length, int line, int column, bool isError, Color color)
	{
		Line = line;
		Column = column;
		// StartOffset and Length come from TextSegment, so offset 10 with length 5 covers
		// characters 10 through 14.
		this.StartOffset = startOffset;
		this.Length = length;
		ToolTip = toolTip;
		IsError = isError;
		MarkerColor = color;
	}

	public int Line { get; }
	public int Column { get; }
	public bool IsError { get; }
	public Color MarkerColor { get; }
	public string ToolTip { get; }
}
