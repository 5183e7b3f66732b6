/*
 * Converts between colour strings and WPF Color values. GetColorNameFromHex maps a hex string to
 * the name at the same position in a second list, and returns a cleaned-up copy of the input when
 * there is no match. GetColorFromName and CanParse first test the input against a pattern (IsHex).
 * A match is decoded digit pair by digit pair through CreateByteFromHexValue, and anything else
 * goes to the WPF ColorConverter. The two static lists are filled lazily on the first lookup and
 * kept for the rest of the process. The lookup depends on both lists keeping their entries in the
 * same order.
 */
namespace WPFPlateControl.PlateControlData
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows.Media;
    using PlateControls;

    /// <summary>
    /// A static class designed to translate HEX strings to colour names which will exist in a MediaColor class
    /// </summary>
    public static class ColourTransformer
    {
        /// <summary>
        /// the list of all colour hex values
        /// </summary>
        private static List<string> colourHex;

        /// <summary>
        /// the list of all colour names
        /// </summary>
        private static List<string> coulourNames;

        /// <summary>
        /// The get color name from hex.
        /// </summary>
        /// <param name="hexName">
        /// the hex as a string
        /// </param>
        /// <returns>
        /// The colour name as a string
        /// </returns>
        public static string GetColorNameFromHex(string hexName)
        {
            // Builds the hex list on first use only, so later calls reuse the same static list
            // without fetching its strings again.
            if (colourHex == null)
            {
                MakeColorHexList();
            }

            // Checked separately from the hex list, because each list is assigned by its own
            // builder and either one could still be null when the other is set.
            if (coulourNames == null)
            {
                MakeColorNameList();
            }

            // List.Contains compares strings exactly, including case, so the input must be written
            // exactly as a stored entry to count as a match. If the same string were stored twice,
            // IndexOf would find only the earlier position, so the earlier name would always be
            // returned.
            if (colourHex.Contains(hexName))
            {
                // The two lists are parallel: the name for a hex entry is the one at the same
                // index. Both builders add 141 entries in a fixed order, so every hex index has a
                // name at the same position. Inserting or removing a line in only one builder
                // would shift every name that follows it.
                return coulourNames[colourHex.IndexOf(hexName)];
            }
            else
            {
                // Reached only when there is no match in the list. An empty string fails here with
                // an index exception because it has no first character. A null input passes
                // Contains, which returns false, and then fails here when the first character is
                // read.
                if (hexName[0] == '#')
                {
                    // Trim('#') strips every '#' from both ends, not just the first one, and the
                    // result is lower-cased without culture rules. For example, "#FF00AA" becomes
                    // "ff00aa".
                    return hexName.Trim('#').ToLower(CultureInfo.InvariantCulture);
                }
                else
                {
                    // Input with no leading '#' is only lower-cased, so "FF00AA" also becomes
                    // "ff00aa". Both unmatched branches return the same shape of string.
                    return hexName.ToLower(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The get colour from name.
        /// </summary>
        /// <param name="colorName">
        /// the colours name as a string
        /// </param>
        /// <returns>
        /// The Colour from the specified string.
        /// </returns>
        public static Color GetColorFromName(string colorName)
        {
            // Assigned in both branches below, so the value returned is always either the decoded
            // hex value or the converter's result.
            Color returnColor;
            // A match here means the eight characters at positions 0 to 7 are read directly. Any
            // string that passes the pattern must therefore have at least eight hex digits,
            // starting at the first character. A shorter string throws an index exception, and a
            // non-hex digit makes byte.Parse throw.
            if (IsHex(colorName))
            {
                // Each call turns one pair of adjacent characters into a byte. For example,
                // positions 0 and 1 of "1F80C0FF" give "1F", which is 31.
                byte r = CreateByteFromHexValue(colorName, 0, 1);
                byte g = CreateByteFromHexValue(colorName, 2, 3);
                byte b = CreateByteFromHexValue(colorName, 4, 5);
                // The fourth pair completes all eight characters. Characters after position 7 are
                // never read.
                byte a = CreateByteFromHexValue(colorName, 6, 7);

                // The four decoded bytes are passed to Color.FromArgb in the order they were read
                // from the string: pairs 0–1, 2–3, 4–5, then 6–7.
                returnColor = Color.FromArgb(r, g, b, a);
            }
            else
            {
                // Any string that does not match the pattern goes to the WPF ColorConverter, which
                // accepts the colour names and '#' forms it knows. Input it cannot convert raises
                // an exception here, because there is no catch; callers can check first with
                // CanParse.
                returnColor = (Color)new ColorConverter().ConvertFrom(colorName);
            }

            return returnColor;
        }

        /// <summary>
        /// Reports whether GetColorFromName's converter branch would accept the string, without
        /// producing a Color. The result is true either when the hex pattern matches or when
        /// ColorConverter converts the string without throwing.
        /// </summary>
        public static bool CanParse(string colorName)
        {
            // The pattern is tested outside the try block. A null argument therefore reaches
            // Regex.IsMatch, which throws instead of returning false.
            if (IsHex(colorName))
            {
                return true;
            }

            // Conversion is attempted only to learn whether it succeeds. The converted object is
            // discarded, and GetColorFromName converts the string again when a Color is actually
            // needed.
            try
            {
                // The result is assigned only so that the call runs; reaching the next line is
                // what proves the string is convertible.
                object x = new ColorConverter().ConvertFrom(colorName);
                return true;
            }
            catch
            {
                // The catch takes every exception type, so any failure inside the converter is
                // reported as false rather than passed to the caller.
                return false;
            }
        }

        /// <summary>
        /// The create byte from hex value.
        /// </summary>
        /// <param name="hexValue">
        /// the hex as a string
        /// </param>
        /// <param name="firstIndex">
        /// the first index of the string to convert
        /// </param>
        /// <param name="lastIndex">
        /// The last index of the string to convert
        /// </param>
        /// <returns>
        /// a byte created from the two substrings converted from hex.
        /// </returns>
        private static byte CreateByteFromHexValue(string hexValue, int firstIndex, int lastIndex)
        {
            // Each index is read as a single character and turned into a one-character string. The
            // two indices do not have to be next to each other, although every caller passes
            // neighbouring positions.
            string firstNumber = hexValue[firstIndex]
                                 .ToString(CultureInfo.InvariantCulture);
            string lastNumber = hexValue[lastIndex]
                                 .ToString(CultureInfo.InvariantCulture);
            // Joins the digit at firstIndex with the digit at lastIndex, in that order. For
            // example, 'C' and '0' give "C0", which parses to 192.
            string finalHexString = firstNumber + lastNumber;
            // With NumberStyles.HexNumber and two digits the value is always between 0 and 255, so
            // it fits in a byte. A character that is not a hex digit throws a FormatException.
            return byte.Parse(finalHexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The is hex.
        /// </summary>
        /// <param name="hex">
        /// the hex value as a string
        /// </param>
        /// <returns>
        /// a boolean value as to whether or not the string is Hex. 
        /// </returns>
        private static bool IsHex(string hex)
        {
            // The pattern string is fetched and a new Regex is built on every call. Its contents
            // decide which inputs GetColorFromName and CanParse treat as hex, so changing it also
            // changes the digit positions those methods assume.
            var reg = new Regex(ErrorMessages.GetString(2751));
            // IsMatch looks for a match anywhere in the string unless the pattern itself is
            // anchored. Whether extra characters around the digits are allowed therefore depends
            // on the pattern text alone.
            return reg.IsMatch(hex);
        }

        /// <summary>
        /// The make color hex list.
        /// Initialises a full list of colours
        /// </summary>
        private static void MakeColorHexList()
        {
            // Collects the hex strings in a local list and publishes it only at the end. The
            // static field therefore stays null until the whole list has been filled.
            var ColourList = new List<string>(140);

            // The order of these entries matters: entry N here is paired with entry N of the name
            // list, so each new hex string needs a matching name at the same position there.
            ColourList.Add(ErrorMessages.GetString(2780));
            ColourList.Add(ErrorMessages.GetString(2799));
            ColourList.Add(ErrorMessages.GetString(2818));
            ColourList.Add(ErrorMessages.GetString(2837));
            ColourList.Add(ErrorMessages.GetString(2856));
            ColourList.Add(ErrorMessages.GetString(2875));
            ColourList.Add(ErrorMessages.GetString(2894));
            ColourList.Add(ErrorMessages.GetString(2913));
            ColourList.Add(ErrorMessages.GetString(2932));
            ColourList.Add(ErrorMessages.GetString(2951));
            ColourList.Add(ErrorMessages.GetString(2970));
            ColourList.Add(ErrorMessages.GetString(2989));
            ColourList.Add(ErrorMessages.GetString(3008));
            ColourList.Add(ErrorMessages.GetString(3027));
            ColourList.Add(ErrorMessages.GetString(3046));
            ColourList.Add(ErrorMessages.GetString(3065));
            ColourList.Add(ErrorMessages.GetString(3084));
            ColourList.Add(ErrorMessages.GetString(3103));
            ColourList.Add(ErrorMessages.GetString(3122));
            ColourList.Add(ErrorMessages.GetString(3141));
            ColourList.Add(ErrorMessages.GetString(2818));
            ColourList.Add(ErrorMessages.GetString(3160));
            ColourList.Add(ErrorMessages.GetString(3179));
            ColourList.Add(ErrorMessages.GetString(3198));
            ColourList.Add(ErrorMessages.GetString(3217));
            ColourList.Add(ErrorMessages.GetString(3236));
            ColourList.Add(ErrorMessages.GetString(3255));
            ColourList.Add(ErrorMessages.GetString(3274));
            ColourList.Add(ErrorMessages.GetString(3293));
            ColourList.Add(ErrorMessages.GetString(3312));
            ColourList.Add(ErrorMessages.GetString(3331));
            ColourList.Add(ErrorMessages.GetString(3350));
            ColourList.Add(ErrorMessages.GetString(3369));
            ColourList.Add(ErrorMessages.GetString(3388));
            ColourList.Add(ErrorMessages.GetString(3407));
            ColourList.Add(ErrorMessages.GetString(3426));
            ColourList.Add(ErrorMessages.GetString(3445));
            ColourList.Add(ErrorMessages.GetString(3464));
            ColourList.Add(ErrorMessages.GetString(3483));
            ColourList.Add(ErrorMessages.GetString(3502));
            ColourList.Add(ErrorMessages.GetString(3521));
            ColourList.Add(ErrorMessages.GetString(3540));
            ColourList.Add(ErrorMessages.GetString(3559));
            ColourList.Add(ErrorMessages.GetString(3578));
            ColourList.Add(ErrorMessages.GetString(3597));
            ColourList.Add(ErrorMessages.GetString(3616));
            ColourList.Add(ErrorMessages.GetString(3635));
            ColourList.Add(ErrorMessages.GetString(3654));
            ColourList.Add(ErrorMessages.GetString(3673));
            ColourList.Add(ErrorMessages.GetString(3692));
            ColourList.Add(ErrorMessages.GetString(3711));
            ColourList.Add(ErrorMessages.GetString(3730));
            ColourList.Add(ErrorMessages.GetString(3749));
            ColourList.Add(ErrorMessages.GetString(3768));
            ColourList.Add(ErrorMessages.GetString(3787));
            ColourList.Add(ErrorMessages.GetString(3806));
            ColourList.Add(ErrorMessages.GetString(3825));
            ColourList.Add(ErrorMessages.GetString(3844));
            ColourList.Add(ErrorMessages.GetString(3863));
            ColourList.Add(ErrorMessages.GetString(3882));
            ColourList.Add(ErrorMessages.GetString(3901));
            ColourList.Add(ErrorMessages.GetString(3920));
            ColourList.Add(ErrorMessages.GetString(3939));
            ColourList.Add(ErrorMessages.GetString(3958));
            ColourList.Add(ErrorMessages.GetString(3977));
            ColourList.Add(ErrorMessages.GetString(3996));
            ColourList.Add(ErrorMessages.GetString(4015));
            ColourList.Add(ErrorMessages.GetString(4034));
            ColourList.Add(ErrorMessages.GetString(4053));
            ColourList.Add(ErrorMessages.GetString(4072));
            ColourList.Add(ErrorMessages.GetString(4091));
            ColourList.Add(ErrorMessages.GetString(4110));
            ColourList.Add(ErrorMessages.GetString(4129));
            ColourList.Add(ErrorMessages.GetString(4148));
            ColourList.Add(ErrorMessages.GetString(4167));
            ColourList.Add(ErrorMessages.GetString(4186));
            ColourList.Add(ErrorMessages.GetString(4205));
            ColourList.Add(ErrorMessages.GetString(4224));
            ColourList.Add(ErrorMessages.GetString(4243));
            ColourList.Add(ErrorMessages.GetString(3616));
            ColourList.Add(ErrorMessages.GetString(4262));
            ColourList.Add(ErrorMessages.GetString(4281));
            ColourList.Add(ErrorMessages.GetString(4300));
            ColourList.Add(ErrorMessages.GetString(4319));
            ColourList.Add(ErrorMessages.GetString(4338));
            ColourList.Add(ErrorMessages.GetString(4357));
            ColourList.Add(ErrorMessages.GetString(4376));
            ColourList.Add(ErrorMessages.GetString(4395));
            ColourList.Add(ErrorMessages.GetString(4414));
            ColourList.Add(ErrorMessages.GetString(4433));
            ColourList.Add(ErrorMessages.GetString(4452));
            ColourList.Add(ErrorMessages.GetString(4471));
            ColourList.Add(ErrorMessages.GetString(4490));
            ColourList.Add(ErrorMessages.GetString(4509));
            ColourList.Add(ErrorMessages.GetString(4528));
            ColourList.Add(ErrorMessages.GetString(4547));
            ColourList.Add(ErrorMessages.GetString(4566));
            ColourList.Add(ErrorMessages.GetString(4585));
            ColourList.Add(ErrorMessages.GetString(4604));
            ColourList.Add(ErrorMessages.GetString(4623));
            ColourList.Add(ErrorMessages.GetString(4642));
            ColourList.Add(ErrorMessages.GetString(4661));
            ColourList.Add(ErrorMessages.GetString(4680));
            ColourList.Add(ErrorMessages.GetString(4699));
            ColourList.Add(ErrorMessages.GetString(4718));
            ColourList.Add(ErrorMessages.GetString(4737));
            ColourList.Add(ErrorMessages.GetString(4756));
            ColourList.Add(ErrorMessages.GetString(4775));
            ColourList.Add(ErrorMessages.GetString(4794));
            ColourList.Add(ErrorMessages.GetString(4813));
            ColourList.Add(ErrorMessages.GetString(4832));
            ColourList.Add(ErrorMessages.GetString(4851));
            ColourList.Add(ErrorMessages.GetString(4870));
            ColourList.Add(ErrorMessages.GetString(4889));
            ColourList.Add(ErrorMessages.GetString(4908));
            ColourList.Add(ErrorMessages.GetString(4927));
            ColourList.Add(ErrorMessages.GetString(4946));
            ColourList.Add(ErrorMessages.GetString(4965));
            ColourList.Add(ErrorMessages.GetString(4984));
            ColourList.Add(ErrorMessages.GetString(5003));
            ColourList.Add(ErrorMessages.GetString(5022));
            ColourList.Add(ErrorMessages.GetString(5041));
            ColourList.Add(ErrorMessages.GetString(5060));
            ColourList.Add(ErrorMessages.GetString(5079));
            ColourList.Add(ErrorMessages.GetString(5098));
            ColourList.Add(ErrorMessages.GetString(5117));
            ColourList.Add(ErrorMessages.GetString(5136));
            ColourList.Add(ErrorMessages.GetString(5155));
            ColourList.Add(ErrorMessages.GetString(5174));
            ColourList.Add(ErrorMessages.GetString(5193));
            ColourList.Add(ErrorMessages.GetString(5212));
            ColourList.Add(ErrorMessages.GetString(5231));
            ColourList.Add(ErrorMessages.GetString(5250));
            ColourList.Add(ErrorMessages.GetString(5269));
            ColourList.Add(ErrorMessages.GetString(5288));
            ColourList.Add(ErrorMessages.GetString(5307));
            ColourList.Add(ErrorMessages.GetString(5326));
            ColourList.Add(ErrorMessages.GetString(5345));
            ColourList.Add(ErrorMessages.GetString(5364));
            ColourList.Add(ErrorMessages.GetString(5383));
            ColourList.Add(ErrorMessages.GetString(5402));
            // Assigned after all entries are added, so GetColorNameFromHex never sees a partly
            // filled list through the field.
            colourHex = ColourList;
        }

        /// <summary>
        /// The make color name list.
        /// Initialises a full list of colour names
        /// </summary>
        private static void MakeColorNameList()
        {
            // Built the same way as the hex list, and must keep the same count and order, because
            // GetColorNameFromHex reads a name by the index found in the hex list.
            var ColourList = new List<string>(140);
        
            // The first entry here is returned for the first hex entry, and so on down both lists.
            // The strings are fetched by number, so the names come from ErrorMessages and are not
            // written here.
            ColourList.Add(ErrorMessages.GetString(5421));
            ColourList.Add(ErrorMessages.GetString(5440));
            ColourList.Add(ErrorMessages.GetString(5465));
            ColourList.Add(ErrorMessages.GetString(5474));
            ColourList.Add(ErrorMessages.GetString(5495));
            ColourList.Add(ErrorMessages.GetString(5506));
            ColourList.Add(ErrorMessages.GetString(5517));
            ColourList.Add(ErrorMessages.GetString(991));
            ColourList.Add(ErrorMessages.GetString(5530));
            ColourList.Add(ErrorMessages.GetString(5559));
            ColourList.Add(ErrorMessages.GetString(5568));
            ColourList.Add(ErrorMessages.GetString(5589));
            ColourList.Add(ErrorMessages.GetString(5600));
            ColourList.Add(ErrorMessages.GetString(5619));
            ColourList.Add(ErrorMessages.GetString(5638));
            ColourList.Add(ErrorMessages.GetString(5659));
            ColourList.Add(ErrorMessages.GetString(5678));
            ColourList.Add(ErrorMessages.GetString(5689));
            ColourList.Add(ErrorMessages.GetString(5718));
            ColourList.Add(ErrorMessages.GetString(5735));
            ColourList.Add(ErrorMessages.GetString(5750));
            ColourList.Add(ErrorMessages.GetString(5759));
            ColourList.Add(ErrorMessages.GetString(5776));
            ColourList.Add(ErrorMessages.GetString(5793));
            ColourList.Add(ErrorMessages.GetString(5820));
            ColourList.Add(ErrorMessages.GetString(5837));
            ColourList.Add(ErrorMessages.GetString(5856));
            ColourList.Add(ErrorMessages.GetString(5875));
            ColourList.Add(ErrorMessages.GetString(5898));
            ColourList.Add(ErrorMessages.GetString(5927));
            ColourList.Add(ErrorMessages.GetString(5948));
            ColourList.Add(ErrorMessages.GetString(5969));
            ColourList.Add(ErrorMessages.GetString(5984));
            ColourList.Add(ErrorMessages.GetString(6005));
            ColourList.Add(ErrorMessages.GetString(6030));
            ColourList.Add(ErrorMessages.GetString(6057));
            ColourList.Add(ErrorMessages.GetString(6084));
            ColourList.Add(ErrorMessages.GetString(6111));
            ColourList.Add(ErrorMessages.GetString(6132));
            ColourList.Add(ErrorMessages.GetString(6149));
            ColourList.Add(ErrorMessages.GetString(6172));
            ColourList.Add(ErrorMessages.GetString(6187));
            ColourList.Add(ErrorMessages.GetString(6208));
            ColourList.Add(ErrorMessages.GetString(6227));
            ColourList.Add(ErrorMessages.GetString(6250));
            ColourList.Add(ErrorMessages.GetString(6273));
            ColourList.Add(ErrorMessages.GetString(6288));
            ColourList.Add(ErrorMessages.GetString(6307));
            ColourList.Add(ErrorMessages.GetString(6328));
            ColourList.Add(ErrorMessages.GetString(6337));
            ColourList.Add(ErrorMessages.GetString(6356));
            ColourList.Add(ErrorMessages.GetString(6365));
            ColourList.Add(ErrorMessages.GetString(6376));
            ColourList.Add(ErrorMessages.GetString(6399));
            ColourList.Add(ErrorMessages.GetString(6416));
            ColourList.Add(ErrorMessages.GetString(6431));
            ColourList.Add(ErrorMessages.GetString(6450));
            ColourList.Add(ErrorMessages.GetString(6463));
            ColourList.Add(ErrorMessages.GetString(6474));
            ColourList.Add(ErrorMessages.GetString(6485));
            ColourList.Add(ErrorMessages.GetString(6502));
            ColourList.Add(ErrorMessages.GetString(6529));
            ColourList.Add(ErrorMessages.GetString(6548));
            ColourList.Add(ErrorMessages.GetString(6573));
            ColourList.Add(ErrorMessages.GetString(6592));
            ColourList.Add(ErrorMessages.GetString(6613));
            ColourList.Add(ErrorMessages.GetString(6632));
            ColourList.Add(ErrorMessages.GetString(6673));
            ColourList.Add(ErrorMessages.GetString(6694));
            ColourList.Add(ErrorMessages.GetString(6713));
            ColourList.Add(ErrorMessages.GetString(6732));
            ColourList.Add(ErrorMessages.GetString(6755));
            ColourList.Add(ErrorMessages.GetString(6782));
            ColourList.Add(ErrorMessages.GetString(6807));
            ColourList.Add(ErrorMessages.GetString(6836));
            ColourList.Add(ErrorMessages.GetString(6865));
            ColourList.Add(ErrorMessages.GetString(6888));
            ColourList.Add(ErrorMessages.GetString(6897));
            ColourList.Add(ErrorMessages.GetString(6916));
            ColourList.Add(ErrorMessages.GetString(6927));
            ColourList.Add(ErrorMessages.GetString(6942));
            ColourList.Add(ErrorMessages.GetString(6955));
            ColourList.Add(ErrorMessages.GetString(6988));
            ColourList.Add(ErrorMessages.GetString(7009));
            ColourList.Add(ErrorMessages.GetString(7034));
            ColourList.Add(ErrorMessages.GetString(7059));
            ColourList.Add(ErrorMessages.GetString(7088));
            ColourList.Add(ErrorMessages.GetString(7119));
            ColourList.Add(ErrorMessages.GetString(7154));
            ColourList.Add(ErrorMessages.GetString(7185));
            ColourList.Add(ErrorMessages.GetString(7216));
            ColourList.Add(ErrorMessages.GetString(7241));
            ColourList.Add(ErrorMessages.GetString(7260));
            ColourList.Add(ErrorMessages.GetString(7279));
            ColourList.Add(ErrorMessages.GetString(7296));
            ColourList.Add(ErrorMessages.GetString(7319));
            ColourList.Add(ErrorMessages.GetString(7328));
            ColourList.Add(ErrorMessages.GetString(7343));
            ColourList.Add(ErrorMessages.GetString(7354));
            ColourList.Add(ErrorMessages.GetString(7373));
            ColourList.Add(ErrorMessages.GetString(7386));
            ColourList.Add(ErrorMessages.GetString(7405));
            ColourList.Add(ErrorMessages.GetString(7418));
            ColourList.Add(ErrorMessages.GetString(7445));
            ColourList.Add(ErrorMessages.GetString(7464));
            ColourList.Add(ErrorMessages.GetString(7491));
            ColourList.Add(ErrorMessages.GetString(7518));
            ColourList.Add(ErrorMessages.GetString(7539));
            ColourList.Add(ErrorMessages.GetString(7558));
            ColourList.Add(ErrorMessages.GetString(7567));
            ColourList.Add(ErrorMessages.GetString(7576));
            ColourList.Add(ErrorMessages.GetString(7585));
            ColourList.Add(ErrorMessages.GetString(7606));
            ColourList.Add(ErrorMessages.GetString(7619));
            ColourList.Add(ErrorMessages.GetString(7626));
            ColourList.Add(ErrorMessages.GetString(7645));
            ColourList.Add(ErrorMessages.GetString(7664));
            ColourList.Add(ErrorMessages.GetString(7687));
            ColourList.Add(ErrorMessages.GetString(7700));
            ColourList.Add(ErrorMessages.GetString(7721));
            ColourList.Add(ErrorMessages.GetString(7738));
            ColourList.Add(ErrorMessages.GetString(7755));
            ColourList.Add(ErrorMessages.GetString(7768));
            ColourList.Add(ErrorMessages.GetString(7781));
            ColourList.Add(ErrorMessages.GetString(7796));
            ColourList.Add(ErrorMessages.GetString(7815));
            ColourList.Add(ErrorMessages.GetString(7834));
            ColourList.Add(ErrorMessages.GetString(7843));
            ColourList.Add(ErrorMessages.GetString(7866));
            ColourList.Add(ErrorMessages.GetString(7885));
            ColourList.Add(ErrorMessages.GetString(7892));
            ColourList.Add(ErrorMessages.GetString(7901));
            ColourList.Add(ErrorMessages.GetString(7916));
            ColourList.Add(ErrorMessages.GetString(7929));
            ColourList.Add(ErrorMessages.GetString(7948));
            ColourList.Add(ErrorMessages.GetString(7961));
            ColourList.Add(ErrorMessages.GetString(7972));
            ColourList.Add(ErrorMessages.GetString(7983));
            ColourList.Add(ErrorMessages.GetString(8004));
            ColourList.Add(ErrorMessages.GetString(8017));
            ColourList.Add(ErrorMessages.GetString(8040));
            // Published only after every entry has been added, matching how the hex list is
            // assigned, so the name field is never seen partly filled.
            coulourNames = ColourList;
        }
    }
}
