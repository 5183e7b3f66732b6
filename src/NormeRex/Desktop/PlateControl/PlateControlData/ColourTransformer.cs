namespace NormeRex.Desktop.PlateControl.PlateControlData
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Media;

    /// <summary>
    /// Turns the colours of the plate file to and from their names: a colour that WPF names
    /// (System.Windows.Media.Colors) is written by its name, any other as its hex digits; names,
    /// "#AARRGGBB" and the bare hex digits are read back.
    /// </summary>
    public static class ColourTransformer
    {
        /// <summary>
        /// The WPF colour name for a colour text such as "#FFD3D3D3" ("LightGray"); a colour with
        /// no name gives its hex digits in lower case without '#'.
        /// </summary>
        public static string GetColorNameFromHex(string hexName)
        {
            if (CanParse(hexName))
            {
                var colour = GetColorFromName(hexName);
                var named = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(p => (Color)p.GetValue(null, null) == colour);
                if (named != null)
                {
                    return named.Name;
                }
            }

            return hexName.Trim('#').ToLower(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The colour for a WPF colour name, a "#..." colour text or eight bare hex digits
        /// (AARRGGBB). Throws FormatException for other text (check with CanParse first).
        /// </summary>
        public static Color GetColorFromName(string colorName)
        {
            if (IsHex(colorName))
            {
                return (Color)ColorConverter.ConvertFromString("#" + colorName);
            }

            return (Color)ColorConverter.ConvertFromString(colorName);
        }

        public static bool CanParse(string colorName)
        {
            if (string.IsNullOrEmpty(colorName))
            {
                return false;
            }

            if (IsHex(colorName))
            {
                return true;
            }

            try
            {
                return ColorConverter.ConvertFromString(colorName) is Color;
            }
            catch
            {
                return false;
            }
        }

        private static bool IsHex(string text)
        {
            return text != null && text.Length == 8 && text.All(Uri.IsHexDigit);
        }
    }
}
