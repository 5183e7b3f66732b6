/*
 * Produces "#RRGGBB" colour strings: six fixed primary and secondary colours, followed by randomly
 * perturbed variants of those six until at least the requested count is reached. The random
 * generator is seeded with 0, so every call with the same count returns the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    public class ColorHelper
    {
        /// <summary>
        /// Small immutable RGB value. GetHex writes each channel as two uppercase hex digits, so
        /// (255, 0, 0) gives "#FF0000".
        /// </summary>
        class Color
        {
            public Color(int r, int g, int b)
            {
                R = r;
                G = g;
                B = b;
            }

            public int R { get; }
            public int G { get; }
            public int B { get; }

            public string GetHex()
            {
                return $"#{R.ToString("X2")}{G.ToString("X2")}{B.ToString("X2")}";
            }

            public Color Clone()
            {
                return new Color(R, G, B);
            }
        }

        private static readonly List<Color> predefinedColors = new List<Color>
                                                                   {
                                                                       new Color(255, 0, 0),
                                                                       new Color(0, 255, 0),
                                                                       new Color(0, 0, 255),
                                                                       new Color(255, 255, 0),
                                                                       new Color(255, 0, 255),
                                                                       new Color(0, 255, 255)
                                                                   };

        /// <summary>
        /// The result never has fewer than six entries and grows in batches of six, so it can
        /// exceed count. For example, count 8 yields 12 colours, and any count up to 6 yields the
        /// six fixed ones.
        /// </summary>
        public static List<string> UniqueColors(int count)
        {
            const float unique = 150;
            var random = new Random(0);

            var res = predefinedColors.Select(x => x.Clone()).ToList();
            var interim = predefinedColors.Select(x => x.Clone()).ToList();

            while (res.Count < count)
            {
                // interim is never changed, so every batch perturbs the original six colours.
                foreach (var color in interim)
                {
                    // Each channel is multiplied by |(brightness + 300u − 150) / brightness|, with
                    // u drawn from [0, 1). For (255, 0, 0) the brightness is 85, so R varies while
                    // the zero G and B channels stay zero. The % 255 step keeps every channel in 0
                    // to 254.
                    var brightness = (double)(color.R + color.G + color.B) / 3;
                    var r = Math.Abs((brightness + 2 * random.NextDouble() * unique - unique) / brightness);
                    var g = Math.Abs((brightness + 2 * random.NextDouble() * unique - unique) / brightness);
                    var b = Math.Abs((brightness + 2 * random.NextDouble() * unique - unique) / brightness);

                    var newColor = new Color((int)(color.R * r) % 255, (int)(color.G * g) % 255, (int)(color.B * b) % 255);

                    res.Add(newColor);
                }
            }

            return res.Select(x => x.GetHex()).ToList();
        }
    }
}
