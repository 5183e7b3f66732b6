using System.Drawing;

namespace NormeRex.Data.Helpers
{
    public static class ColorsHelper
    {
        public static System.Windows.Media.Color ConvertColorType(this Color color)
        {
            // Copies all four channels unchanged, so transparency is kept.
            return new System.Windows.Media.Color
            {
                A = color.A,
                R = color.R,
                B = color.B,
                G = color.G
            };
        }
    }
}
