/*
 * Converts between sequences of ints, bytes, doubles or strings and single-line delimited text,
 * with the delimiter chosen from a culture. Every reader and writer turns a null culture into the
 * invariant one and asks DetermineListSeparator for the delimiter, so text must be read with the
 * same culture it was written with. The escape variants percent-encode each string item so items
 * can contain the delimiter. The jagged readers apply the int or double reader to each line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace NormeRex.Data
{
    //-------------------------------------------------------------------------

    public static class CsvFormatter
    {
        //---------------------------------------------------------------------

        #region Private constants

        const string CommaString = ",";

        const string SemiColonString = ";";  
		
		#endregion

		//---------------------------------------------------------------------

		#region Reading

		public static int[] ReadCsvToInts(this string csv, CultureInfo culture = null)
        {
            // Each item is parsed with the given culture; a blank item, as in "1,,2", makes
            // int.Parse fail and comes out as a FormatException.
            return ReadCsvTo(csv, (s, cult) => int.Parse(s, cult), culture);
        }

        public static double[] ReadCsvToDoubles(this string csv, CultureInfo culture = null)
        {
            return ReadCsvTo(csv, (s, cult) => double.Parse(s, cult), culture);
        }

        public static string[] ReadCsvToStrings(string csv, CultureInfo culture = null)
        {
            // Items are returned as split, so a trailing separator yields a trailing empty string.
            return ReadCsvTo(csv, (s, cult) => s, culture);
        }

        static T[] ReadCsvTo<T>(string csv, Func<string, CultureInfo, T> converter, CultureInfo cultureInfo = null)
        {
            // Null or empty input gives an empty array, so a list holding one empty string, which
            // is written as "", reads back as no items.
            if (string.IsNullOrEmpty(csv))
                return Array.Empty<T>();

            cultureInfo = GetEffectiveCultureInfo(cultureInfo);

            try
            {
                // StringSplitOptions.None keeps empty items, and any exception from the converter
                // is wrapped in a FormatException with the original as the inner exception.
                return csv.Split(new[] { DetermineListSeparator(cultureInfo) }, StringSplitOptions.None).Select(x => converter(x, cultureInfo)).ToArray();
            }
            catch (Exception ex)
            {
                throw new FormatException("The given string does not represent a valid CSV.", ex);
            }
        }
		
		public static string ConvertToCsv(this IEnumerable<byte> values, CultureInfo culture = null)
		{
			// "D" writes plain digits, with a leading minus for negative ints.
			return ConvertToCsv(values, (val, cultInfo) => val.ToString("D", cultInfo), culture);
		}

        public static string ConvertToCsv(this IEnumerable<int> values, CultureInfo culture = null)
        {
            return ConvertToCsv(values, (val, cultInfo) => val.ToString("D", cultInfo), culture);
        }

        public static string ConvertToCsv(this IEnumerable<double> array, CultureInfo culture = null)
        {
            // "R" writes enough digits for the double to parse back to the same value.
            return ConvertToCsv(array, (val, cultInfo) => val.ToString("R", cultInfo), culture);
        }

        public static string ConvertToCsv(this IEnumerable<string> values, CultureInfo culture = null)
        {
            return ConvertToCsv(values, (val, cultInfo) => val, culture);
        }

        static string ConvertToCsv<T>(IEnumerable<T> values, Func<T, CultureInfo, string> converter, CultureInfo culture = null)
        {
            // An empty sequence gives an empty string, and null string items are joined as empty
            // text.
            if (values == null)
                throw new ArgumentNullException("values");

            culture = GetEffectiveCultureInfo(culture);

            return string.Join(DetermineListSeparator(culture), values.Select(v => converter(v, culture)));
        }

        static CultureInfo GetEffectiveCultureInfo(CultureInfo culture = null)
        {
            return culture ?? CultureInfo.InvariantCulture;
        }

        public static string DetermineListSeparator(CultureInfo culture)
        {
            culture = GetEffectiveCultureInfo(culture);
            // A culture whose decimal separator contains a comma, such as de-DE, gets ";" so
            // decimals like "1,5" are not split; all others, including the invariant default, get
            // ",".
            return culture.NumberFormat.NumberDecimalSeparator.Contains(CommaString) ? SemiColonString : CommaString;
        }

        public static int[][] ReadToInts(IEnumerable<string> csvStrings)
        {
            if (csvStrings == null)
                throw new ArgumentNullException("csvStrings");

            List<string> strs = csvStrings.ToList();
            int[][] result = new int[strs.Count][];
            for (int i = 0; i < strs.Count; i++)
            {
                // No culture is passed, so each line is read with the invariant culture and "," as
                // the separator; a null or empty line becomes an empty array.
                result[i] = CsvFormatter.ReadCsvToInts(strs[i]);
            }
            return result;
        }

        public static double[][] ReadToDoubles(IEnumerable<string> csvStrings)
        {
            if (csvStrings == null)
                throw new ArgumentNullException("csvStrings");

            List<string> strs = csvStrings.ToList();
            double[][] result = new double[strs.Count()][];
            for (int i = 0; i < strs.Count(); i++)
            {
                // Same as ReadToInts, with doubles parsed under the invariant culture, so "1.5,2"
                // gives [1.5, 2].
                result[i] = CsvFormatter.ReadCsvToDoubles(strs[i]);
            }
            return result;
        }
		
		#endregion

		//---------------------------------------------------------------------
		
		#region Conversions

		 public static string ConvertDoublesCsvCulture(string csvString, CultureInfo current, CultureInfo desired)
		 {
			// For example, "1,5;2,25" read with de-DE and written with the invariant culture gives
			// "1.5,2.25".
			return ConvertToCsv(ReadCsvToDoubles(csvString, current), desired);
		 }

        public static string EscapeAndConvertToCsv(IEnumerable<string> array, CultureInfo customCulture = null)
        {
            // Escape all the strings to avoid semicolons colliding with Excel separators
            if (array == null)
                throw new ArgumentNullException("array");

            // Uri.EscapeDataString percent-encodes ',' and ';', so "a,b" becomes "a%2Cb" and can't
            // be taken for a separator; a null item makes it throw.
            return ConvertToCsv(array.Select(Uri.EscapeDataString), customCulture);
        }

        public static string[] UnescapeAndReadCsvToStrings(string csvString, CultureInfo customCulture = null)
        {
            // Splits with the culture's separator, then decodes each item, which undoes
            // EscapeAndConvertToCsv when both use the same culture.
            return ReadCsvToStrings(csvString, customCulture).Select(Uri.UnescapeDataString).ToArray();
        }

		#endregion
		
		//---------------------------------------------------------------------
		
		#region CSV testing
		
		public static bool IsCsv(string value, CultureInfo customCulture = null)
		{
			// A single item with no separator gives false, even though the readers accept it;
			// value must not be null.
			return value.Contains(DetermineListSeparator(customCulture));
		}
		
		#endregion

		//---------------------------------------------------------------------

		/// <summary>
		/// The culture the series panels write their stored lists with: the invariant one, so items are joined by
		/// a bare "," with "." decimals, whatever the user's culture.
		/// </summary>
		public static readonly CultureInfo Trimmed = CultureInfo.InvariantCulture;
	}

	//-------------------------------------------------------------------------
}
