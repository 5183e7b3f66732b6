using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.Globalization;
using System.IO.Compression;

namespace QuavaRia
{
    public static class StringHelpers
    {
        public static readonly string EncodedComma = "<%,%>";

        public static string ToUpperFirstChar(this string str)
        {
            if (str == null)
            {
                return null;
            }
            else if (str.Length < 1)
            {
                return str;
            }
            else
            {
                // Only the first char is changed, and char.ToUpper follows the current culture.
                char[] buff = str.ToCharArray();
                buff[0] = char.ToUpper(buff[0]);
                return new string(buff);
            }
        }
            
        /// <summary>
        /// Return string with at most uMax decimal places.
        /// </summary>
        /// <param name="d">Double to round.</param>
        /// <param name="uMax">Max number of decimal places.</param>
        /// <returns></returns>
        public static string ToStringMaxDecimalPlaces(this double d, uint uMax)
        {
            if (uMax == 0)
            {
                // With zero places, the full default formatting is used, so no rounding happens.
                // E.g. 1.25 stays "1.25".
                return string.Format("{0}", d);
            }
            StringBuilder formatBuilder = new StringBuilder();
            formatBuilder.Append("{0:0.");
            for (uint u = 0; u < uMax; u++)
            {
                formatBuilder.Append("#");
            }
            formatBuilder.Append("}");
            // '#' places print only when significant. E.g. uMax 2 gives "{0:0.##}": 3.14159
            // becomes "3.14" and 2.0 becomes "2".
            return string.Format(formatBuilder.ToString(), d);
        }

        /// <summary>
        /// Read an entire file as unicode.
        /// </summary>
        /// <param name="filepath">Path to file to read.</param>
        /// <returns>String containing contents of file.</returns>
        public static string LoadFromFileUnicode(string filepath)
        {
            return LoadFromFile(filepath, Encoding.Unicode);
        }

        /// <summary>
        /// Read an entire file with a specific encoding.
        /// </summary>
        /// <param name="filepath">Path to file to read.</param>
        /// <param name="encoding">Encoding to use.</param>
        /// <returns>String containing contents of file.</returns>
        public static string LoadFromFile(string filepath, Encoding encoding)
        {
            Debug.Assert(!string.IsNullOrEmpty(filepath));
            Debug.Assert(File.Exists(filepath));
            using (StreamReader streamReader = new StreamReader(filepath, encoding))
            {
                string contents = streamReader.ReadToEnd();
                // The explicit Close is redundant with using, and is harmless.
                streamReader.Close();
                return contents;
            }
        }

        /// <summary>
        /// Read an entire file with current default ansi encoding.
        /// </summary>
        /// <param name="filepath">Path to file to read.</param>
        /// <returns>String containing contents of file.</returns>
        public static string LoadFromFileCurrentAnsi(string filepath)
        {
            Debug.Assert(!string.IsNullOrEmpty(filepath));
            Debug.Assert(File.Exists(filepath));
            return LoadFromFile(filepath, Encoding.Default);
        }

        /// <summary>
        /// Download with a hidden web browser
        /// This gets past most HTTP referrer checks.
        /// </summary>
        /// <param name="url">URL to download.</param>
        /// <returns>Downloaded string.</returns>
        [STAThread]
        public static string DownloadWithHiddenBrowser(string url)
        {
            HiddenWebBrowser webBrowser = new HiddenWebBrowser();
            webBrowser.Url = url;
            webBrowser.Operation = HiddenWebBrowser.WebBrowserOperation.Download;
            HiddenWebBrowser form = webBrowser;
            try
            {
                // Blocks in a message loop until the form closes. Any exception thrown in the loop
                // is swallowed, and whatever DocumentText holds is returned.
                Application.Run(form);
            }
            catch (Exception)
            {
            }
            return form.DocumentText;
        }

        /// <summary>
        /// Download with WebClient.
        /// </summary>
        /// <param name="url">Url of the file to download.</param>
        /// <returns>Downloaded content.</returns>
        public static string Download(string url)
        {
            Debug.Assert(!string.IsNullOrEmpty(url));
            // WebClient is not disposed here. DownloadString throws WebException on HTTP or
            // network failure.
            WebClient webClient = new WebClient();
            return webClient.DownloadString(url);
        }

        /// <summary>
        /// Try to read an uint from a StringReader
        /// </summary>
        /// <param name="stringReader"></param>
        /// <param name="u"></param>
        /// <returns>True if uint was successfully read.</returns>
        public static bool ReadAsUint(this StringReader stringReader, out uint u)
        {
            // Read all digits.
            string digits = stringReader.ReadDigits();
            Debug.Assert(digits != null);
            if (digits == string.Empty)
            {
                // No digits were present.
                u = 0;
                return false; // Failed to read.
            }
            else
            {
                // Parse the digits.
                u = uint.Parse(digits);
                return true;
            }
        }

        /// <summary>
        /// Try to read an int from a StringReader
        /// </summary>
        /// <param name="stringReader"></param>
        /// <param name="i"></param>
        /// <returns>True if int was successfully read.</returns>
        public static bool ReadAsInt(this StringReader stringReader, out int i)
        {
            bool bMinus = false;
            if (stringReader.PeekIsNextChar('-') == true)
            {
                // Skip unary '-'.
                int ret = stringReader.Read();
                bMinus = true;
            }
            // Read uint.
            uint u;
            if (stringReader.ReadAsUint(out u) == true)
            {
                // Digit strings above uint.MaxValue make uint.Parse throw OverflowException.
                // Values above int.MaxValue wrap to negative through this unchecked cast.
                i = (int)u;
                if (bMinus == true)
                {
                    i = -i;
                }
                return true;
            }
            else
            {
                i = 0;
                if (bMinus == true)
                {
                    // A '-' with no digits after it is treated as malformed input rather than a
                    // soft failure, and the '-' has already been consumed.
                    throw new UnexpectedCharacterException("Encountered '-' outside of number: ");
                }
                return false; // Failed to read.
            }
        }

        /// <summary>
        /// Try to read a ulong from a StringReader
        /// </summary>
        /// <param name="stringReader"></param>
        /// <param name="ul"></param>
        /// <returns>True if ulong was successfully read.</returns>
        public static bool ReadAsULong(this StringReader stringReader, out ulong ul)
        {
            // Read all digits.
            string digits = stringReader.ReadDigits();
            Debug.Assert(digits != null);
            if (digits == string.Empty)
            {
                // No digits were present.
                ul = 0;
                return false; // Failed to read.
            }
            else
            {
                // Parse the digits.
                ul = ulong.Parse(digits);
                return true;
            }
        }

        /// <summary>
        /// Try to read a long from a StringReader
        /// </summary>
        /// <param name="stringReader"></param>
        /// <param name="l"></param>
        /// <returns>True if successfull.</returns>
        public static bool ReadAsLong(this StringReader stringReader, out long l)
        {
            bool bMinus = false;
            if (stringReader.PeekIsNextChar('-') == true)
            {
                // Skip unary '-'
                int ret = stringReader.Read();
                bMinus = true;
            }
            // Read all digits.
            ulong ul;
            if (stringReader.ReadAsULong( out ul) == true)
            {
                // Parse the digits.
                l = (Int64)ul;
                if (bMinus == true)
                {
                    l = -l;
                }
                return true;
            }
            else
            {
                l = 0;
                if (bMinus == true)
                {
                    throw new UnexpectedCharacterException("Encountered '-' outside of number: ");
                }
                return false; // Failed to read.
            }
        }

        public static char GetCurrentDecimalSeparatorChar()
        {
            // There's not a nicer way to get this
            string strDecimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            // Callers compare the separator char by char, so multi-char separators cannot be
            // supported.
            if (strDecimalSeparator.Length != 1)
            {
                throw new JalraliaException("Expecting 1 char decimal separator, got: " + strDecimalSeparator + "\n");
            }
            return strDecimalSeparator[0];
        }

        /// <summary>
        /// Try to read a double from a StringReader
        /// </summary>
        /// <param name="stringReader"></param>
        /// <param name="d"></param>
        /// <returns>True if double was successfully read.</returns>
        public static bool ReadAsDouble(this StringReader stringReader, out double d)
        {
            return ReadAsDouble(stringReader, GetCurrentDecimalSeparatorChar(), out d);
        }

        public static bool ReadAsDoubleWithExponent(this StringReader stringReader, out double d)
        {
            double _d;
            if (ReadAsDouble(stringReader, GetCurrentDecimalSeparatorChar(), out _d) == true)
            {
                // The exponent is only looked for directly after the mantissa. E.g. "1.5e3" gives
                // 1.5 * 10^3 = 1500.
                if (stringReader.PeekIsNextChar('e') == true || stringReader.PeekIsNextChar('E') == true)
                {
                    // Found an exponent.
                    int ret = stringReader.Read(); // Skip 'e' or 'E'.
                    int exponent;
                    // If 'e' has no integer after it, the 'e' is already consumed and the call
                    // returns false with d = 0.
                    if (stringReader.ReadAsInt(out exponent) == true)
                    {
                        d = _d * Math.Pow(10, exponent);
                        return true;
                    }
                }
                else
                {
                    d = _d;
                    return true;
                }
            }
            d = 0;
            return false;
        }

        /// <summary>
        /// Read one char.
        /// </summary>
        /// <param name="stringReader">String reader with string.</param>
        /// <param name="c">One char, or '\0' if failed.</param>
        /// <returns>True if char could be read, false else.</returns>
        public static bool ReadAsChar(this StringReader stringReader, out char c)
        {
            int i = stringReader.Read();
            if (i == -1)
            {
                // Failed to read char.
                c = '\0';
                return false;
            }
            else
            {
                c = (char)i;
                return true;
            }
        }

        public static bool ReadUntilWhitespace(this StringReader stringReader, StringBuilder sb)
        {
            stringReader.SkipWhitespace();
            char c;
            // Consumes the whitespace char that ends the word. The result is true if the builder
            // holds anything, including content from before the call.
            while (stringReader.ReadAsChar(out c) == true)
            {
                if (char.IsWhiteSpace(c) == false)
                {
                    sb.Append(c);
                }
                else
                {
                    return true;
                }
            }
            // Failed or EOF
            return sb.Length > 0;
        }

        public static string ReadNextWord( this StringReader stringReader )
        {
          StringBuilder sb = new StringBuilder();
          stringReader.ReadUntilWhitespace( sb );
          return sb.ToString();
        }

        /// <summary>
        /// Read one char if it is a letter.
        /// </summary>
        /// <param name="stringReader">String reader with string.</param>
        /// <param name="c">One letter, or '\0' if failed.</param>
        /// <returns>True if a letter could be read, false else.</returns>
        public static bool ReadAsAlpha(this StringReader stringReader, out char c)
        {
            int i = stringReader.Peek();
            if (i != -1)
            {
                char c_tmp = ( char )i;
                if (char.IsLetter(c_tmp) == true)
                {
                    int ret = stringReader.Read();
                    c = c_tmp;
                    return true;
                }
            }
            c = '\0';
            return false;
        }

        public static bool ReadAsDouble(this StringReader stringReader, char decimalSeparator, out double d)
        {
            // Read all digits left.
            Int64 l;
            StringBuilder tmpsb = new StringBuilder();
            // The sign is peeked before ReadAsLong consumes it, because the long value loses it
            // when the integer part is zero. E.g. "-0.5" gives l = 0.
            bool bMinus = stringReader.PeekIsNextChar('-');
            if (stringReader.ReadAsLong(out l) == true)
            {
                if (bMinus == true && l == 0)
                {
                    // Keep the sign of values like -0.5.
                    tmpsb.Append('-');
                }
                // For a negative l, ToString already carries the '-'. E.g. "-3.25" gives "-3",
                // then ".25" is appended using the current separator.
                tmpsb.Append(l.ToString());

                if (stringReader.PeekIsNextChar(decimalSeparator) == true)
                {
                    // Skip.
                    int ret = stringReader.Read();
                    // Read all digits right.
                    string r = stringReader.ReadDigits();
                    // A separator with no digits after it is consumed but ignored. E.g. "5." reads
                    // as 5.
                    if (r.Length > 0)
                    {
                        // Rebuilt with the current culture's separator, so double.Parse succeeds
                        // even when a different decimalSeparator char was matched in the input.
                        tmpsb.Append(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        tmpsb.Append(r);
                    }
                }
                d = double.Parse(tmpsb.ToString());
                return true; 
            }
            else // No digits left.
            {
                if (stringReader.PeekIsNextChar(decimalSeparator) == true)
                {
                    // A leading separator, as in ".5", is rejected instead of read as 0.5.
                    throw new UnexpectedCharacterException("String starts with decimal: ");
                }
                d = 0;
                return false; // Fail
            }
        }

        /// <summary>
        /// Check if end of string from current position.
        /// </summary>
        /// <param name="stringReader">String reader with string.</param>
        /// <returns>True if at end.</returns>
        public static bool PeekIsNextCharEnd(this StringReader stringReader)
        {
            return (stringReader.Peek() == -1);
        }

        /// <summary>
        /// Check if character compares equal to next character from current position.
        /// </summary>
        /// <param name="stringReader">String reader with string.</param>
        /// <param name="c">character to check.</param>
        /// <returns>True if equal.</returns>
        /// <remarks>
        /// The peeked value is cast to char before comparing.
        /// </remarks>
        public static bool PeekIsNextChar(this StringReader stringReader, char c)
        {
            return ((char)stringReader.Peek() == c);
        }

        public static bool PeekIsNextCharWhiteSpace(this StringReader stringReader)
        {
            return char.IsWhiteSpace((char)stringReader.Peek());
        }

        /// <summary>
        /// Read all digits as string, stop at first nondigit.
        /// </summary>
        /// <param name="stringReader"></param>
        /// <returns>
        /// String with only digits or empty string.
        /// </returns>
        public static string ReadDigits(this StringReader stringReader)
        {
            StringBuilder sb = new StringBuilder();
            while (char.IsDigit((char)stringReader.Peek()) == true)
            {
                sb.Append((char)stringReader.Read());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Skip expected characters and throw UnexpectedCharacterException when not equal.
        /// </summary>
        /// <param name="stringReader">String reader to read from.</param>
        /// <param name="expected">Expected string.</param>
        public static void SkipExpected(this StringReader stringReader, string expected)
        {
            int numActualSkipped = 0;
            foreach (char c in expected)
            {
                if (stringReader.PeekIsNextChar(c) == true)
                {
                    numActualSkipped++;
                    int ret = stringReader.Read(); // Skip
                }
                else
                {
                    throw new UnexpectedCharacterException("Expected character '" + c + "' @ index=" + numActualSkipped);
                }
            }
        }

        /// <summary>
        /// Skip ahead until after some part of string.
        /// </summary>
        /// <param name="stringReader">String reader to read from.</param>
        /// <param name="expected">Expected string.</param>
        public static void SkipUntilAfter(this StringReader stringReader, string expected)
        {
            int numMatched = 0;

            int patternLength = expected.Length;

            while (true)
            {
                int ch = stringReader.Read();
                // When ch is -1 at end of input, it never equals a char, so the loop falls through
                // to the end check below.
                if (ch == expected[numMatched])
                {
                    numMatched++;
                    if (numMatched == patternLength)
                        break;
                }
                else
                {
                    // The mismatching char may end a shorter prefix of the pattern.
                    string seen = expected.Substring(0, numMatched) + (char)ch;
                    int k = numMatched;
                    while (k > 0 && !seen.EndsWith(expected.Substring(0, k), StringComparison.Ordinal))
                    {
                        k--;
                    }
                    numMatched = k;
                }
                // Checked after the match test, so a pattern that ends exactly at the end of the
                // string is still found before this throws.
                if (stringReader.PeekIsNextCharEnd())
                {
                    throw new StringNotFoundException(string.Format("String '{0}' could not be found in string from current position.", expected));
                }
            }
        }

        /// <summary>
        /// Skip all spaces.
        /// </summary>
        /// <param name="stringReader">String reader to read from.</param>
        public static void SkipAnySpace(this StringReader stringReader)
        {
            while (stringReader.PeekIsNextChar(' '))
            {
                int ret = stringReader.Read(); // Skip
            }
        }

        /// <summary>
        /// Skip all whitespace.
        /// </summary>
        /// <param name="stringReader">String reader to read from.</param>
        public static void SkipWhitespace(this StringReader stringReader)
        {
            while (stringReader.PeekIsNextCharWhiteSpace())
            {
                int ret = stringReader.Read(); // Skip
            }
        }

        /// <summary>
        /// Skip all chars that match passed chars.
        /// </summary>
        /// <param name="stringReader">String reader to read from.</param>
        /// <param name="chars">Chars to skip.</param>
        /// <returns>Returns number of chars skipped.</returns>
        public static uint SkipAnyOfChars(this StringReader stringReader, string chars)
        {
            Debug.Assert(!string.IsNullOrEmpty(chars));
            bool bMatch = false;
            uint nCharsSkipped = 0;
            int ch;
            char c;
            do
            {
                ch = stringReader.Peek();
                if (ch == -1) // End
                {
                    return nCharsSkipped;
                }
                c = ( char )ch;
                // Per-char membership uses LINQ Contains on the string.
                bMatch = chars.Contains(c);
                if (bMatch == true)
                {
                    int ret = stringReader.Read(); // Skip
                    nCharsSkipped++;
                }
            } while (bMatch == true);
            return nCharsSkipped;
        }

        public static void SkipAnyLetters(this StringReader stringReader)
        {
            while (char.IsLetter((char)stringReader.Peek()) == true)
            {
                int ret = stringReader.Read(); // Skip
            }
        }

        /// <summary>
        /// Replace many old values with many new values.
        /// For a single oldValue to newValue, just use:
        ///   string.Replace
        /// </summary>
        /// <param name="source">String to work on.</param>
        /// <param name="oldValues">Old values to replace.</param>
        /// <param name="newValues">New values to replace old values with.</param>
        /// <returns>New replaced string.</returns>
        public static string ReplaceMulti(this string source, string[] oldValues, string[] newValues)
        {
            if (string.IsNullOrEmpty(source))
                return source;
            if (oldValues.Length != newValues.Length)
            {
                throw new System.ArgumentException(
                    string.Format("Array oldValues.Length={0} and newValues.Length={1} should be equal.",
                    oldValues.Length,
                    newValues.Length)
                    );
            }
            if (oldValues.Length == 0)
                return source;

            for (int index = 0; index < oldValues.Length; ++index)
            {
                // Applied in order, so a later old value can match text inserted by an earlier
                // replacement.
                source = source.Replace(oldValues[index], newValues[index]);
            }
            return source;
        }

        /// <summary>
        /// Replace many old values with the same values surrounded with before and after strings.
        /// </summary>
        /// <param name="source">String to work on.</param>
        /// <param name="oldValues">Old values to replace.</param>
        /// <param name="surroundBefore">Text to put before each old value.</param>
        /// <param name="surroundAfter">Text to put after each old value.</param>
        /// <returns></returns>
        public static string ReplaceMultiSurround(this string source, string[] oldValues, string surroundBefore, string surroundAfter)
        {
            string[] newValues = new string[oldValues.Length];

            for (int index = 0; index < oldValues.Length; ++index)
            {
                newValues[index] = string.Format("{0}{1}{2}", surroundBefore, oldValues[index], surroundAfter);
            }

            return ReplaceMulti(source, oldValues, newValues);
        }

        /// <summary>
        /// Remove chars from string, like removing " and :
        /// </summary>
        /// <param name="source">String with chars to remove.</param>
        /// <param name="toRemove">Chars to remove from string.</param>
        /// <returns>String with chars removed.</returns>
        public static string RemoveMulti(this string source, char[] toRemove)
        {
            foreach (char c in toRemove)
            {
                source = source.Replace(c.ToString(), "");
            }
            return source;
        }

        public static string RemoveMulti(this string source, string[] toRemove)
        {
            foreach (string s in toRemove)
            {
                source = source.Replace(s, "");
            }
            return source;
        }

        /// <summary>
        /// Only match adjacent duplicate chars.
        /// Remove all adjacent duplicates of a specific char from string.
        /// Eg: "aaa" => "a".
        /// </summary>
        /// <param name="input">String to act on.</param>
        /// <param name="c">Character to find and remove adjacent duplicates of.</param>
        /// <returns>The string with duplicate chars removed.</returns>
        public static string RemoveAdjacentDuplicateChars(this string input, char c)
        {
            int len = input.Length;
            char[] output = new char[len];
            int j = 0;
            bool matched = false;
            foreach (char ch in input)
            {
                if (ch == c)
                {
                    // Match.
                    if (matched == false)
                    {
                        // Keeps the first char of each run of c. E.g. "a,,b,,,c" with ',' gives
                        // "a,b,c".
                        output[j++] = ch;
                        matched = true;
                    }
                }
                else
                {
                    output[j++] = ch;
                    matched = false;
                }
            }
            return new string(output, 0, j);
        }

        /// <summary>
        /// Split a CSV string with long values into an long array.
        /// </summary>
        /// <param name="csv">Csv to split.</param>
        /// <returns>Array of long.</returns>
        public static long[] SplitCsvAsLong(string csv)
        {
            string[] values = StringHelpers.SplitCsvAsString(csv, true);
            return values.Select(x => long.Parse(x)).ToArray();
        }

        /// <summary>
        /// Split a CSV string with int values into an int array.
        /// </summary>
        /// <param name="csv">Csv to split.</param>
        /// <returns>Array of ints.</returns>
        public static int[] SplitCsvAsInt(string csv)
        {
            string[] values = StringHelpers.SplitCsvAsString(csv, true);
            return values.Select(x => int.Parse(x)).ToArray();
        }

        /// <summary>
        /// Split a CSV string with double values into an double array.
        /// </summary>
        /// <param name="csv">Csv to split.</param>
        /// <returns>Array of doubles.</returns>
        public static double[] SplitCsvAsDouble(string csv)
        {
            string[] values = StringHelpers.SplitCsvAsString(csv, true);
            return values.Select(x => double.Parse(x)).ToArray();
        }

        /// <summary>
        /// Split a CSV string into an string array.
        /// Caller can select if spaces are to be removed first or not.
        /// </summary>
        /// <remarks>
        /// Doesn't trim whitespace.
        /// </remarks>
        /// <param name="csv">Csv to split.</param>
        /// <param name="removeSpace">True to remove spaces.</param>
        /// <returns>Array of strings.</returns>
        public static string[] SplitCsvAsString(string csv, bool removeSpace)
        {
            if (removeSpace == true)
            {
                // Only spaces are removed here. Tabs remain, and the numeric parsers called next
                // reject them.
                csv = csv.Replace(" ", "");
            }
            // Only a plain comma split. Quotes are not handled, and an empty string yields one
            // empty entry.
            return csv.Split(',');
        }

        /// <summary>
        /// Split a CSV string into an string array.
        /// Removes whitespace at beginning and end of each entry.
        /// Removes comma.
        /// </summary>
        /// <remarks>
        /// Doesn't remove whitespace in the middle of the CSV items
        /// </remarks>
        /// <param name="csv">Csv to split.</param>
        /// <returns>Array of strings.</returns>
        public static string[] SplitCsvAsStringAndTrim(string csv)
        {
            string[] values = StringHelpers.SplitCsvAsString(csv, false);
            return values.Select(x => x.TrimStart().TrimEnd()).ToArray();
        }

        /// <summary>
        /// Split a CSV string into an string array.
        /// Decodes encoded commas in each entry.
        /// </summary>
        /// <param name="csv">Csv to split.</param>
        /// <returns>Array of strings.</returns>
        public static string[] SplitEncodedCsv(string csv)
        {
            string[] values = StringHelpers.SplitCsvAsString(csv, false);
            // Values written with ToStringCsv get their commas back here. A value that literally
            // contained the marker was refused when encoding.
            return values.Select(x => StringHelpers.ReplaceEncodedCommas(x)).ToArray();
        }

        /// <summary>
        /// Convert an int array to a CSV
        /// </summary>
        /// <param name="array">Int array to convert.</param>
        /// <returns>CSV string.</returns>
        public static string ToStringCsv(this int[] array)
        {
            return ToStringCsv<int>(array);
        }

        public static string ReplaceEncodedCommas(this string s)
        {
            return s.Replace(EncodedComma, ",");
        }

        /// <summary>
        /// Change array of values into CSV.
        /// </summary>
        /// <param name="array">Array of values.</param>
        /// <returns>String CSV.</returns>
        public static string ToStringCsv<T>(this T[] array, bool encodeNestedCommas = true)
        {
            StringBuilder sb = new StringBuilder();
            List<T> lst = array.ToList();
            
            if (encodeNestedCommas)
            {
                // Commas inside a value are replaced by EncodedComma,
                // so each value stays a single CSV item.
                lst.ForEach(s => CscTrain(sb, s.ToString()));
            }
            else
            {
                // Classic csv mode - will break if the values are not escaped and contain a comma inside.
                lst.ForEach(s => sb.AppendFormat("{0},", s));
            }
            if (sb.Length > 0)
            {
                // Drops the trailing comma added after the last value. An empty array yields "".
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        private static void CscTrain(StringBuilder sb, string s)
        {
          // The marker is reserved. A value already containing it could not be told apart from an
          // encoded comma when decoded.
          if ( s.Contains( EncodedComma ) )
            throw new ArgumentException( string.Format( "The string '{0}' contains the sequence '{1}', which is reserved for our encoding. Please escape this string before adding to the CSC.", s, EncodedComma ) );
          sb.Append( s.Replace( ",", EncodedComma ) + "," );
        }
        #region Compression

        /// <summary>
        /// Compress the passed text with gzip compression and encode into a "safe" string.
        /// </summary>
        /// <param name="text">Text to compress.</param>
        /// <returns>Compressed string that only contains "a-zA-Z0-9+/="</returns>
        public static string Compress(this string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            return CompressBuffer(buffer);
        }

        /// <summary>
        /// Decompress a gzip compressed string.
        /// </summary>
        /// <param name="compressedText">Encoded compressed string (as returned by Compress())</param>
        /// <returns>Decompressed string.</returns>
        public static string Decompress(this string compressedText)
        {
            return Encoding.UTF8.GetString(DecompressToByte(compressedText));
        }

        private static string CompressBuffer(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true, so ms survives the dispose. Disposing zip must happen before
            // reading ms, because that is when the final gzip block and trailer are flushed.
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }

            // Rewind before copying out, since writing left the position at the end.
            ms.Position = 0;

            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            byte[] gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            // The first 4 bytes hold the uncompressed length from BitConverter (machine byte
            // order), followed by the gzip stream. DecompressToByte reads this length back to size
            // its output buffer. E.g. 1000 input bytes compressing to 300 give a 304-byte buffer,
            // which Base64 turns into 408 characters.
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }

        /// <summary>
        /// Decompress an encoded base64 string as compressed by the Compress method.
        /// </summary>
        /// <param name="compressedText">Encoded compressed string.</param>
        /// <returns>Decompressed data.</returns>
        public static byte[] DecompressToByte(this string compressedText)
        {
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            using (MemoryStream ms = new MemoryStream())
            {
                // Length prefix written by CompressBuffer. The output array is sized from it, so
                // text not produced by CompressBuffer can give a wrong size or a negative-length
                // allocation.
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                byte[] buffer = new byte[msgLength];

                // Rewind so decompression starts at the first gzip byte rather than at the end of
                // what was written.
                ms.Position = 0;
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    int offset = 0;
                    int read;
                    // GZipStream.Read can return fewer bytes than asked for, so keep reading until
                    // the buffer is full or the stream ends. If the stream ends early, the rest of
                    // the buffer stays zero.
                    while (offset < buffer.Length && (read = zip.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }

                return buffer;
            }
        }

        public static string FileToCompressedString(string filePath)
        {
            return CompressBuffer(File.ReadAllBytes(filePath));
        }

        public static void CompressedStringToFile(string compressed, string targetfilePath)
        {
            byte[] bytes = DecompressToByte(compressed);
            File.WriteAllBytes(targetfilePath, bytes);
        }

        #endregion

        /// <summary>
        /// Ensure that the environment new line is the new line delimiter.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string EnsureNewLinesCorrectForEnvironment(this string s)
        {
            // Only converts when no Environment.NewLine is present at all. Text that mixes both
            // styles is left untouched.
            if (s.Contains("\n") // If contains new line we dont' have environment ones
                && (s.Contains(Environment.NewLine) == false)
                // If contains environment new line then we're done
                )
            {
                // Only have \n, replace with environment 
                s = s.Replace("\n", Environment.NewLine);
            }
            return s;
        }

        /// <summary>
        /// Set single spaced words padded with spaces, after replacing tabs with spaces.
        /// See EquiTabSpaceWords
        /// </summary>
        /// <param name="input">Input string.</param>
        /// <returns>Multiple lines of single spaced words.
        /// </returns>
        public static string EquiTabSpaceWordsForBrowsers(this string input)
        {
            // Tabs become spaces first, so words separated by tabs are still split apart.
            string inputNl = input.Replace("\t", " ");
            return EquiTabSpaceWords(inputNl,false,true, 2);
        }

        /// <summary>
        /// Set single spaced words padded with spaces.
        /// See EquiTabSpaceWords
        /// </summary>
        /// <param name="input">Input string.</param>
        /// <param name="insertTab">Whether to insert tabs before each.</param>
        /// <param name="preserveNewLines">Whether to preserve new lines.</param>
        /// <param name="spacePadding">Add this many extra spaces after each.</param>
        /// <returns>Multiple lines of single spaced words.
        /// </returns>
        public static string EquiTabSpaceWords(this string input, bool insertTab, bool preserveNewLines, int spacePadding)
        {
            return EquiTabSpaceWords(input, insertTab, preserveNewLines, spacePadding, true);
        }

        /// <summary>
        /// Update string so that each word is padded to the length of the longest word
        /// plus spacePadding, so that the first characters of the words line up.
        /// </summary>
        /// <param name="input">Input string.</param>
        /// <param name="insertTab">Whether to insert tabs before each.</param>
        /// <param name="preserveNewLines">Whether to preserve new lines.</param>
        /// <param name="spacePadding">Add this many extra spaces after each.</param>
        /// <param name="trimEnd">Whether to remove trailing whitespace at the end of the buffer.</param>
        /// <returns>Multiple lines of single spaced words.
        /// </returns>
        public static string EquiTabSpaceWords(this string input, bool insertTab, bool preserveNewLines, int spacePadding, bool trimEnd)
        {
            Debug.Assert(!string.IsNullOrEmpty(input));
            // An empty separator array splits on all whitespace, newlines included, so the width
            // comes from the longest whitespace-free word. Empty input makes Last() throw.
            string[] words = input.Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);
            string sLongestWord = words.OrderBy(x => x.Length).Last();
            int width = sLongestWord.Length;

            if ( preserveNewLines )
              words = input.Split( new char[] {' ','\t'}, StringSplitOptions.RemoveEmptyEntries );

            if (words.Length == 1)
            {
                // A single word is returned unchanged.
                return input;
            }
            
            // E.g. a longest word of 5 chars with spacePadding 2 pads every word to 7 columns.
            width += spacePadding;

            StringBuilder sb = new StringBuilder();
            string[] newLines = new string[] { Environment.NewLine };
            bool first = true;
            foreach (string w in words)
            {
                if (first == false && insertTab == true)
                {
                    sb.Append("\t");
                }
                else
                {
                    first = false;
                }

                // Only the text after the last newline in w is padded. The earlier lines are
                // written as they are.
                if ( preserveNewLines && w.Contains( Environment.NewLine ) )
                  InsertLinesWithPadding( width, sb, newLines, w );
                else
                  sb.Append( w.PadRight( width ) );
            }
            string s = sb.ToString();
            // Rid of damned tab+newline errors with tabs, eg: "\t\r\n"
            if (insertTab && preserveNewLines)
            {
                // The tab for the next word can land right after a line break, leaving "\t\r\n".
                // That tab is dropped here.
                s = s.Replace(string.Format("\t{0}",Environment.NewLine), Environment.NewLine);
            }
            if (trimEnd == true)
            {
                // Remove trailing newlines and padding.
                s = s.TrimEnd();
            }
            return s;
        }

        private static void InsertLinesWithPadding( int width , StringBuilder sb , string[] newLines , string w )
        {
            // Don't insert a trailing \n with padding
            bool endsWithNewLine = w.EndsWith( Environment.NewLine );
            string[] words = w.Split( newLines, System.StringSplitOptions.None );
            // Splitting "a\r\n" yields a trailing empty entry. It is removed so that no padded
            // blank item is added.
            if ( endsWithNewLine )
                System.Array.Resize( ref words, words.Length - 1 );

            for ( int loop = 0; loop < words.Length - 1; ++loop )
            {
                sb.Append( words[loop] );
                sb.Append( Environment.NewLine );
            }
            var lastWord = words[words.Length - 1];
            // A word ending in a newline gets no padding, so no spaces precede the line break.
            if (endsWithNewLine)
            {
              sb.Append( lastWord );
              sb.Append( Environment.NewLine );
              return;
            }
            sb.Append( lastWord.PadRight( width ) );
        }

        public static int CountStringOccurrences(this string text, string pattern)
        {
          int count = 0;
          int i = 0;
          while ( ( i = text.IndexOf( pattern, i ) ) != -1 )
          {
            // Skipping past the match counts non-overlapping occurrences only. E.g. "aaaa" with
            // "aa" gives 2. An empty pattern never advances i, so the loop never ends.
            i += pattern.Length;
            count++;
          }
          return count;
        }

        public static string[] String2dToString1dCsv(this string[][] input)
        {
            List<string[]> lst = input.ToList();
            return lst.Select(s => s.ToStringCsv()).ToArray();
        }

        public static bool ContainsLetter(this string s)
        {
            // default(char) is '\0', which is not a letter, so FirstOrDefault only returns it when
            // no letter exists.
            return s.Where(c => char.IsLetter(c)).FirstOrDefault() != default(char);
        }

        /// <summary>
        /// Take the nth space and replace it with a new line.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="numSpaces"></param>
        /// <returns></returns>
        public static string ReplaceNthSpaceWithNewLine(this string input, int numSpaces) 
        {
          if (string.IsNullOrEmpty(input)) return input;
          string[] outWords = input.Split(' ');
          int spaceCounter = 0;
          StringBuilder sb = new StringBuilder();
          foreach (string w in outWords)
          {
            sb.Append(w);
            // One newline follows every numSpaces spaces. E.g. numSpaces 2 on "a b c d e" gives "a
            // b c" and "d e" on separate lines.
            if (spaceCounter < numSpaces)
            {
              sb.Append(' ');
              spaceCounter++;
            }
            else
            {
              sb.Append(Environment.NewLine);
              spaceCounter = 0;
            }
          }
          return sb.ToString().TrimEnd();
        }

        public static IEnumerable<string> ExtractStringsBetweenChars(this string input, char left, char right) 
        {
          // Both delimiters are treated alike, so the text outside the pairs is also returned.
          // Empty pieces are dropped.
          string[] parts = input.Split(new char[] { left, right },
              StringSplitOptions.RemoveEmptyEntries);
          foreach (string currentPart in parts)
          {
            yield return currentPart;
          }
        }
    }
}
