/*
 * Hands out colors from a set built once from ColorHelper, starting over at the first color after
 * the last.
 */
using System.Linq;
using NormeRex;

namespace Charting
{
	internal class ColorCycle
	{
		private readonly string[] _colors;

		private int _colorIndex;

		public ColorCycle(int numColors)
		{
			_colors = ColorHelper.UniqueColors(numColors).ToArray();
		}

		public string NextColor()
		{
			if (_colorIndex >= _colors.Length)
				_colorIndex = 0;

			var result = _colors[_colorIndex];
			_colorIndex++;

			return result;
		}
	}
}
