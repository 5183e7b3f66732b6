/*
 * Holds the compile-time constant used as the editor window's title.
 */
namespace NormeRex.Desktop.QuickProtocolEditor.Helpers
{
    public static class Constants
	{
		public const string QuiPEWindowTitle = "Quick Protocol Editor";
	}
}
