/*
 * Holds the minimum, midpoint and maximum colours of one three-colour scale.
 */
using System.Drawing;

namespace NormeRex.ReportXmlConversion.ExcelManager.Helpers {
	public class ColorScalesSchema {
		public Color MinColor { get; internal set; }

		public Color MediumColor { get; internal set; }

		public Color MaxColor { get; internal set; }
	}
}
