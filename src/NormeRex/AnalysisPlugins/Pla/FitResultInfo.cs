/*
 * Read-only holder that pairs a curve-fit result with a name and a colour string, all fixed in the
 * constructor and exposed only through getters.
 */
using NormeRex.CurveFits.Data;

namespace NormeRex.AnalysisPlugins.Pla
{
	public class FitResultInfo
	{
		private readonly FitResult _fitResult;
		private readonly string _name;
		private readonly string _colour;

		public FitResultInfo(FitResult fitResult, string name, string colour)
		{
			_fitResult = fitResult;
			_name = name;
			_colour = colour;
		}

		public FitResult FitResult
		{
			get { return _fitResult; }
		}

		public string Name
		{
			get { return _name; }
		}

		public string Colour
		{
			get { return _colour; }
		}
	}
}
