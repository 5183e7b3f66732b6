/*
 * Holds foreground and background colors as text, set at construction and later filled in only
 * where still null.
 */
namespace NormeRex.Data.Report
{
	public class ReplicateStyle
	{
		public ReplicateStyle()
		{
		}

		public ReplicateStyle( string foreColor = null, string backColor = null )
		{
			BackColor = backColor;
			ForeColor = foreColor;
		}

		public string ForeColor { get; private set; }

		public string BackColor { get; private set; }

		public void UpdateColorsIfEmpty( string foreColor, string backColor )
		{
			BackColor= BackColor ?? backColor;
			ForeColor= ForeColor ?? foreColor;
		}
	}
}
