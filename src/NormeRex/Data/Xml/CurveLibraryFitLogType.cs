namespace NormeRex.Data.Xml
{
	/// <summary>
	/// Log transform of a curve-library fit's X or Y data; the values NormeRex.PlugIns.CurveFitHelper maps onto the
	/// fitting library's LogTransform.LogType, as it does for the transforms' CurveFitLogType.
	/// </summary>
	public enum CurveLibraryFitLogType
	{
		None,
		Log10,
		LogN,
		Log2,
	}
}
