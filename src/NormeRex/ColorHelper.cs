/*
 * Produces a list of hex color strings for a requested count. It starts from six fully saturated
 * primary and secondary colors. While the list is still short, each pass appends one randomly
 * scaled variant of each of those six. A fixed random seed makes every call generate the same
 * variants.
 */
namespace NormeRex
{
    using System.Collections.Generic;
    using System.Linq;

    public static class ColorHelper
    {
        public const string AverageMarkerColor = "Pink";

        /// <summary>
        /// Base palette; it is cloned rather than changed, and each pass derives its variants from
        /// these six originals, not from earlier variants.
        /// </summary>
        private static readonly List<RgbColor> Colors = new List<RgbColor>
            {
                new RgbColor(255, 0, 0),
                new RgbColor(0, 255, 0),
                new RgbColor(0, 0, 255),
                new RgbColor(255, 255, 0),
                new RgbColor(255, 0, 255),
                new RgbColor(0, 255, 255)
            };

        public static List<string> UniqueColors(int count)
        {
            var tolerance = 150f;
            var rng = new System.Random(0);

            var predefinedColorValues = Colors.Select(x => x.Clone()).ToList();
            var availableColors = Colors.Select(x => x.Clone()).ToList();

            // Six colors are added per pass, so the result is never shorter than six and can
            // exceed count: count 8 yields twelve entries.
            while (predefinedColorValues.Count < count)
            {
                foreach (var rgb in availableColors)
                {
                    double initialValue = (rgb.R + rgb.G + rgb.B) / 3f;

                    // For red (255,0,0) the average is 85, so the factor is |(85 - 150 + 300r)/85|
                    // with r in [0,1), landing between 0 and about 2.76.
                    var rDiff = System.Math.Abs((initialValue + 2 * (rng.NextDouble() * tolerance) - tolerance) / initialValue);
                    var gDiff = System.Math.Abs((initialValue + 2 * (rng.NextDouble() * tolerance) - tolerance) / initialValue);
                    var bDiff = System.Math.Abs((initialValue + 2 * (rng.NextDouble() * tolerance) - tolerance) / initialValue);

                    // Channels that are 0 stay 0; others are truncated and wrapped into 0..254,
                    // e.g. 255 * 1.5 = 382 becomes 127.
                    var rValue = (int)(rgb.R * rDiff) % 255;
                    var gValue = (int)(rgb.G * gDiff) % 255;
                    var bValue = (int)(rgb.B * bDiff) % 255;

                    var newColor = new RgbColor(rValue, gValue, bValue);

                    predefinedColorValues.Add(newColor);
                }
            }

            return
                predefinedColorValues
                .Select(x => x.ToHex())
                .ToList();
        }

        private class RgbColor
        {
            private readonly int r;

            private readonly int g;

            private readonly int b;

            public RgbColor(int r, int g, int b)
            {
                this.r = r;
                this.g = g;
                this.b = b;
            }

            public int R => this.r;

            public int G => this.g;

            public int B => this.b;

            public string ToHex()
            {
                return string.Format("#{0:X2}{1:X2}{2:X2}", this.R, this.G, this.B);
            }

            public RgbColor Clone()
            {
                return new RgbColor(this.R, this.G, this.B);
            }
        }
    }
}
