/*
 * Hands out chart marker colour and shape pairs from an endless sequence. A caller takes one
 * enumerator from GetMarkerEnumerator and keeps passing it to GetNextMarker, so each series gets
 * the next pair in turn.
 */
using System;
using System.Collections.Generic;

namespace AssayPlugIns.Utility
{
    class ExcelChart
    {
        static IEnumerable<Tuple<string, string>> MarkerAppearance()
        {
            // return many.
            string[] colourArr = new string[]{"Red", "Blue", "Green", "Yellow", "Black", "Brown", "Magenta"}; // these are largely descriptive
            string[] shapeArr = new string[]{"Diamond", "Square", "Circle", "Triangle" }; // these are largely descriptive
            int cArr = 0;
            int sArr = 0;
            // The colour and shape indexes advance together but wrap separately, 7 colours against
            // 4 shapes, so pairs repeat only after 28; the fifth pair is Black with Diamond.
            while (true)
            {
                if (cArr >= colourArr.Length) cArr = 0;
                if (sArr >= shapeArr.Length) sArr = 0;
                yield return new Tuple<string, string>(colourArr[cArr], shapeArr[sArr]);
                cArr++;
                sArr++;
            }
        }

        public static IEnumerator<Tuple<string,string>> GetMarkerEnumerator()
        {
            return MarkerAppearance().GetEnumerator();
        }

        public static void GetNextMarker(IEnumerator<Tuple<string, string>> markerEnumerator, out string colour, out string markerShape)
        {
            // The sequence never ends, so MoveNext always succeeds and Current is always set.
            markerEnumerator.MoveNext();
            var tuple = markerEnumerator.Current;
            colour = tuple.Item1;
            markerShape = tuple.Item2;
        }
    }
}
