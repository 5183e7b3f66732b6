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

        /// <summary>
        /// A colour text (such as "#FFD3D3D3") as the XAML colour keyword that names it ("LightGray"), as the older
        /// files wrote their colours; a colour no keyword names, and text that is no colour, is given back as it is.
        /// </summary>
        public static string ConvertToBackwardCompatibleString(string colour)
        {
            if (string.IsNullOrEmpty(colour))
                return colour;

            System.Windows.Media.Color value;
            try
            {
                value = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(colour);
            }
            catch (System.FormatException)
            {
                return colour;
            }

            foreach (var keyword in typeof(System.Windows.Media.Colors).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if ((System.Windows.Media.Color)keyword.GetValue(null, null) == value)
                    return keyword.Name;
            }

            return colour;
        }
    }
}
