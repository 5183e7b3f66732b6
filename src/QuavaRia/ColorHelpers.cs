/*
 * Converts colours between hex strings, channel integers, comma-separated decimal triples and
 * System.Drawing colours. The '#AARRGGBB' parser strips the alpha pair and passes the last six
 * digits to the 'RRGGBB' parser, and both decode each two-character pair through the private hex
 * helper.
 */
using System;
using System.Diagnostics; // for Debug.Assert;
using System.Drawing; 

namespace QuavaRia
{
    public class ColorHelpers
    {
        public ColorHelpers()
        {

        }

        public static void FromHexStringRRGGBB(string strHex, out int r, out int g, out int b)
        {
            Debug.Assert(!string.IsNullOrEmpty(strHex));
            Debug.Assert(strHex.Length == 6);

            // Debug.Assert vanishes in release builds, so this check is what enforces the length
            // there.
            if (strHex.Length != 6)
            {
                throw new FormatException("Wrong number of characters in 'strHex.'");
            }

            string strR = strHex.Substring(0, 2);
            string strG = strHex.Substring(2, 2);
            string strB = strHex.Substring(4, 2);

            r = HexCharsToInt(strR);
            g = HexCharsToInt(strG);
            b = HexCharsToInt(strB);
        }

        public static void FromHexStringHashAARRGGBB(string strHex, out int a, out int r, out int g, out int b)
        {
            Debug.Assert(!string.IsNullOrEmpty(strHex));
            Debug.Assert(strHex.Length == 9);
            Debug.Assert(strHex[0] == '#');

            if ((strHex.Length != 9) || (strHex[0] != '#'))
            {
                throw new FormatException("'strHex' should be formatted '#AARRGGBB.'");
            }

            // For "#80FF7F50", alpha is 0x80 = 128, and "FF7F50" then gives r = 255, g = 127, b =
            // 80.
            a = HexCharsToInt(strHex.Substring(1, 2));
            string strHexRRGGBB = strHex.Substring(3, 6);

            ColorHelpers.FromHexStringRRGGBB(strHexRRGGBB, out r, out g, out b);
        }

        private static int HexCharsToInt(string strHexChars)
        {
            Debug.Assert(!string.IsNullOrEmpty(strHexChars));

            // AllowHexSpecifier takes bare hex digits in either case, so "7f" gives 127, while a
            // '0x' prefix, spaces or a non-hex character raise FormatException.
            return int.Parse(strHexChars, System.Globalization.NumberStyles.AllowHexSpecifier);

        }

        public static string HashRRGGBBToHashAARRGGBB(string strHashRRGGBB)
        {
            Debug.Assert(!string.IsNullOrEmpty(strHashRRGGBB));
            Debug.Assert(strHashRRGGBB.Length == 7);
            Debug.Assert(strHashRRGGBB[0] == '#');

            if ((strHashRRGGBB.Length != 7) || (strHashRRGGBB[0] != '#'))
            {
                throw new FormatException("'strHashRRGGBB' should be formatted '#RRGGBB.'");
            }

            // Only the length and the '#' are checked, and the six digits are copied unchanged
            // after an opaque alpha, so "#FF7F50" becomes "#FFFF7F50".
            return string.Format("#FF{0}", strHashRRGGBB.Substring(1, 6));

        }

        public static string ColourStringToHashAARRGGBB(string strColour)
        {
            Debug.Assert(!string.IsNullOrEmpty(strColour));

            // example:
            // string s = ColorTranslator.ToHtml(Color.Coral);
            // returns s = "#FF7F50" (no opacity at all specified)

            System.Drawing.Color c = System.Drawing.ColorTranslator.FromHtml(strColour);

            // example:
            // int argb = color.ToArgb();
            // argb = -10524336

            return string.Format("0x{0:X}", c.ToArgb());
        }

        public static string RRRcGGGcBBBToHashAARRGGBB(string strColour)
        {
            Debug.Assert(!string.IsNullOrEmpty(strColour));
            

            string[] strArr = strColour.Split(',');

            if (strArr.Length != 3)
            {
                throw new System.FormatException("Invalid format for 'strColour.'");
            }

            // int.Parse allows surrounding whitespace, so "255, 127, 80" parses, and
            // Color.FromArgb then throws ArgumentException for any channel outside 0-255.
            int r = int.Parse(strArr[0]);
            int g = int.Parse(strArr[1]);
            int b = int.Parse(strArr[2]);

            Color c = System.Drawing.Color.FromArgb(r, g, b);

            // FromArgb(r, g, b) sets alpha to 255, so the sign bit is set and X prints eight
            // digits: "255,127,80" gives "0xFFFF7F50".
            return string.Format("0x{0:X}", c.ToArgb());
        }

        public static string OleColorToColorName(int colour)
        {
            // OLE colours keep red in the low byte, so 0x0000FF is red here.
            return System.Drawing.ColorTranslator.FromOle(colour).Name;
        }
    }
}
