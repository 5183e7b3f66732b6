/*
 * Groups curve-fit data points with a sample name and a line colour string. The values are set
 * once in the constructor and only read afterwards.
 */
using NormeRex.CurveFits.Data;

namespace Pla.Model
{
	class PlaDataSet
	{
		private string _lineColour;
		private string _sampleName;
		private CurveFitData _dataPoints;

		public PlaDataSet(string lineColour, string sampleName, CurveFitData dataPoints)
		{
			_lineColour = lineColour;
			_sampleName = sampleName;
			_dataPoints = dataPoints;
		}

		public string LineColour
		{
			get { return _lineColour; }
		}

		public string SampleName
		{
			get { return _sampleName; }
		}

		public CurveFitData DataPoints
		{
			get { return _dataPoints; }
		}
	}
}
