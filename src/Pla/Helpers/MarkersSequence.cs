/*
 * Hands out an endless, repeating series of (colour, marker shape) pairs. A caller gets one
 * enumerator and pulls a pair at a time through GetNextMarker.
 */
using System;
using System.Collections.Generic;

namespace Pla.Helpers
{
	internal class MarkersSequence
	{
		/// <summary>
		/// Both indices step together but wrap on their own. With 7 colours and 4 shapes the pairs
		/// repeat every 28 steps; for example, step 4 gives Black with Diamond.
		/// </summary>
		static IEnumerable<Tuple<string, string>> MarkerAppearance()
		{
			var colours = new[] {"Red", "Blue", "Green", "Yellow", "Black", "Brown", "Magenta"};
			var markerShapes = new[] { "Diamond", "Square", "Circle", "Triangle" };
			int colourIndex = 0;
			int markerShapeIndex = 0;

			while (true)
			{
				if (colourIndex >= colours.Length) colourIndex = 0;
				if (markerShapeIndex >= markerShapes.Length) markerShapeIndex = 0;

				yield return new Tuple<string, string>(colours[colourIndex], markerShapes[markerShapeIndex]);
				++colourIndex;
				++markerShapeIndex;
			}
		}

		public static IEnumerator<Tuple<string, string>> GetMarkerEnumerator()
		{
			return MarkerAppearance().GetEnumerator();
		}

		public static void GetNextMarker(IEnumerator<Tuple<string, string>> markerEnumerator, out string colour, out string markerShape)
		{
			// The loop never ends, so the MoveNext result needs no check. Current is valid only
			// after this call.
			markerEnumerator.MoveNext();
			var marker = markerEnumerator.Current;
			colour = marker.Item1;
			markerShape = marker.Item2;
		}
	}
}
