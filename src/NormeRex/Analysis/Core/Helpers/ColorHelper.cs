/*
 * Builds a repeatable list of colour strings in "#RRGGBB" form. UniqueColors starts from six fully
 * saturated base colours and then keeps adding randomly rescaled copies of those same six until
 * the list is long enough. Because the random generator has a fixed seed, every call yields the
 * same sequence, so a given list position always gets the same colour. RgbColor is a private,
 * read-only holder of three channel values that can format itself as hex.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.Helpers
{
    public static class ColorHelper
    {
        public const string AverageMarkerColor = "Pink";

        class RgbColor
        {
            private readonly int _r, _g, _b;
            public RgbColor(int r, int g, int b)
            {
                _r = r;
                _g = g;
                _b = b;
            }

            public int R { get { return _r; } }
            public int G { get { return _g; } }
            public int B { get { return _b; } }

            public string ToHexString()
            {
                return string.Format("#{0:X2}{1:X2}{2:X2}", R,G,B);
            }

            public RgbColor Clone()
            {
                return new RgbColor(R, G, B);
            }
        }

        private static readonly List<RgbColor> OriginalColors = new List<RgbColor>
                                                                 {
                                                                     new RgbColor(255, 0, 0),
                                                                     new RgbColor(0, 255, 0),
                                                                     new RgbColor(0, 0, 255),
                                                                     new RgbColor(255, 255, 0),
                                                                     new RgbColor(255, 0, 255),
                                                                     new RgbColor(0, 255, 255)
                                                                 };
        /// <summary>
        /// The result always has at least six entries. A count of six or less returns the six base
        /// colours unchanged. Past six, the list grows in whole batches of six, so a count of 7
        /// returns 12 colours.
        /// </summary>
        public static List<string> UniqueColors(int count)
        {
            var spread = 150.0f; //max ± deviation from grayscale equivalent color
            const int seed = 0; //Random seed
            var random = new System.Random(seed);
            var colors = OriginalColors.Select(c => c.Clone()).ToList();
            var seeds = OriginalColors.Select(c => c.Clone()).ToList();
            // The seeds list is never modified, so each pass perturbs the original six colours
            // rather than compounding earlier random changes.
            while (colors.Count < count)
            {
                foreach (var color in seeds)
                {
                    //Average out R,G, and B to get "equivalent" grayscale color
                    var avg = (double)((color.R + color.G + color.B) / 3f);
                    //Scale each color by a random amount to get "equivalent" hue
                    var scaleR = System.Math.Abs((avg + 2 * random.NextDouble() * spread - spread) / avg);
                    var scaleG = System.Math.Abs((avg + 2 * random.NextDouble() * spread - spread) / avg);
                    var scaleB = System.Math.Abs((avg + 2 * random.NextDouble() * spread - spread) / avg);
                    // Each channel is multiplied by the absolute value of (avg plus a random
                    // offset of up to ±spread) divided by avg. For red (255,0,0) avg is 85, so the
                    // factor falls between 0 and about 2.76. Zero channels stay zero, and the
                    // modulo keeps every channel between 0 and 254.
                    var n = new RgbColor((int)(color.R * scaleR) % 255, (int)(color.G * scaleG) % 255, (int)(color.B * scaleB) % 255);
                    colors.Add(n);
                }
            }
            return colors.Select(c => c.ToHexString()).ToList();
        }
    }
}
