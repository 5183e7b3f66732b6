/*
 * Mutable pair of background color and data point type that a style provider fills and returns for
 * each data point.
 */
using System.Windows.Media;

namespace NormeRex.Desktop.LayoutGrid
{
	public class DataPointStyle
	{
		private Color backgroundColor;
		private DataPointType type;

		public Color BackgroundColor
		{
			get => backgroundColor;
			set => backgroundColor = value;
		}

		public DataPointType Type
		{
			get => type;
			set => type = value;
		}
	}
}
