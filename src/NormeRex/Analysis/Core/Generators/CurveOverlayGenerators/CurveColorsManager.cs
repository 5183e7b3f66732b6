/*
 * Hands out curvesCount unique colours in turn and wraps back to the first after the last. For
 * example, with 2 colours the calls return A, B, A.
 */
using System.Linq;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
	internal class CurveColorsManager
	{
		private readonly string[] _curvesColors;
		private int _currentColor;

		public CurveColorsManager(int curvesCount)
		{
			_curvesColors = ColorHelper.UniqueColors(curvesCount).ToArray();
		}

		public string GetNextColor()
		{
			if (_currentColor >= _curvesColors.Length)
				_currentColor = 0;

			var result = _curvesColors[_currentColor];
			_currentColor++;
			return result;
		}
	}
}
