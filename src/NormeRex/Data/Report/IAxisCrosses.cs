using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
	/// <summary>
	/// The interface that provides access methods for Axis Cross values required by plot generators.
	/// </summary>
	public interface IAxisCrosses
	{
		/// <summary>
		/// Gets or sets the value corresponding to the vertical axis (y) cross value of either <see cref="NormeRex.Data.Xml.AxisCrosses"/> or <see cref="NormeRex.Data.Xml.CurveFitAxisCrosses"/>.
		/// </summary>
		/// <value>The <see cref="NormeRex.Data.Xml.AxisCrosses"/> or <see cref="NormeRex.Data.Xml.CurveFitAxisCrosses"/> value. By default Maximum.</value>
		AxisCrosses VerticalAxisCrosses { get; set; }

		/// <summary>
		/// Gets or sets the value corresponding to the horizontal axis (x) cross value of either <see cref="NormeRex.Data.Xml.AxisCrosses"/> or <see cref="NormeRex.Data.Xml.CurveFitAxisCrosses"/>.
		/// </summary>
		/// <value>The <see cref="NormeRex.Data.Xml.AxisCrosses"/> or <see cref="NormeRex.Data.Xml.CurveFitAxisCrosses"/> value. By default Maximum.</value>
		AxisCrosses HorizontalAxisCrosses { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="HorizontalAxisCrosses"/> is set to non-default value or not.
		/// </summary>
		/// <value><c>true</c> if specified; otherwise, <c>false</c>.</value>
		bool HorizontalAxisCrossesSpecified { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="VerticalAxisCrosses"/> is set to non-default value or not.
		/// </summary>
		/// <value><c>true</c> if specified; otherwise, <c>false</c>.</value>
		bool VerticalAxisCrossesSpecified { get; set; }

		/// <summary>
		/// Gets or sets the actual value for the horizontal axis (x) when <see cref="HorizontalAxisCrosses"/> is set to <see cref="AxisCrosses.AxisValue"/>.
		/// </summary>
		/// <value>The horizontal axis crosses value. Depending on the settings is used by the plot generator for <see cref="NormeRex.Data.XmlExtended.XyChartLogicExtended"/>.</value>
		double HorizontalAxisCrossesValue { get; set; }

		/// <summary>
		/// Gets or sets the actual value for the vertical axis (y) when <see cref="VerticalAxisCrosses"/> is set to <see cref="AxisCrosses.AxisValue"/>.
		/// </summary>
		/// <value>The vertical axis crosses value. Depending on the settings is used by the plot generator for <see cref="NormeRex.Data.XmlExtended.XyChartLogicExtended"/>.</value>
		double VerticalAxisCrossesValue { get; set; }
	}
}
