/*
 * Extension and static helpers for strings, covering casing, number formatting, file loading,
 * cursor-style parsing over a StringReader, bulk replacement, comma-separated lists, compression
 * and console column layout. The StringReader helpers build on each other: ReadDigits feeds
 * ReadAsUint and ReadAsULong, which feed the signed readers, and the Skip methods advance the same
 * reader past text that is not wanted. ToStringCsv writes lists that SplitEncodedCsv reads back by
 * hiding commas inside elements behind EncodedComma. Compress and FileToCompressedString produce
 * one base64 format that DecompressToByte reverses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;


#pragma warning disable 1591

namespace AssayPlugIns.Utility
{
    public static class StringHelpers
    {
        /// <summary>
        /// Token that ToStringCsv puts in place of a comma inside an element and that
        /// ReplaceEncodedCommas turns back into a comma, so element commas are not read as
        /// separators.
        /// </summary>
        public static readonly string EncodedComma = "&comma;";

        /// <summary>
        /// Makes the first letter of the string uppercase, or does nothing if the string was empty.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToUpperFirstChar(this string str)
        {
            if (str == null)
                return null;
            if (str.Length < 1)
                return str;

            // Uppercasing uses Char.ToUpper with the current culture, and only the first char
            // changes.
            char[] chars = str.ToCharArray();
            chars[0] = Char.ToUpper(chars[0]);
            return new string(chars);
        }


        /// <summary>
        /// Supply the maximum number of decimal places you want, it will show fewer if that's all that's necessary.
        /// If you supply zero you will get an alike output to the d.ToString() function when d is a whole number.
        /// </summary>
        /// <returns></returns>
        public static string ToStringMaxDecimalPlaces(this double d, uint uMax)
        {
            // With no decimals the custom format "0." rounds to a whole number and writes no
            // separator, so 2.6 gives "3".
            if (uMax == 0)
                return String.Format("{0:0.}", d);

            // Builds "{0:0.##}" for uMax 2, where each '#' is an optional digit: 3.14159 gives
            // "3.14", 2.5 gives "2.5" and 2.0 gives "2". The separator follows the current
            // culture.
            StringBuilder sB = new StringBuilder();
            sB.Append("{0:0.");
            for (uint i = 0; i < uMax; i++)
                sB.Append("#");
            sB.Append("}");

            return String.Format(sB.ToString(), d);
        }

        public static string LoadFromFileUnicode(string filepath)
        {
            // Encoding.Unicode is UTF-16 little-endian.
            return LoadFromFile(filepath, Encoding.Unicode);
        }

        public static string LoadFromFile(string filepath, Encoding encoding)
        {
            // This StreamReader constructor also detects byte order marks, so a marked file can be
            // read in its marked encoding instead of the one given.
            using (StreamReader sr = new StreamReader(filepath, encoding))
            {
                string f = sr.ReadToEnd();
                sr.Close();
                return f;
            }
        }

        public static string LoadFromFileCurrentAnsi(string filepath)
        {
            // Reads with whatever Encoding.Default is on the running runtime.
            return LoadFromFile(filepath, Encoding.Default);
        }


        public static bool ReadAsUint(this StringReader stringReader, out uint u)
        {
            // Consumes every leading char.IsDigit char and leaves the reader on the first
            // non-digit, so a false return means nothing was consumed.
            string digits = stringReader.ReadDigits();
            if (digits == string.Empty)
            {
                u = 0;
                return false;
            }
            // Digits are already consumed when Parse runs, so a value above uint.MaxValue throws
            // OverflowException with the reader moved past them.
            u = uint.Parse(digits);
            return true;
        }

        public static bool ReadAsInt(this StringReader stringReader, out int i)
        {
            bool negative = false;
            // The minus sign is consumed before any digits are known, so the throw below leaves
            // the reader already past the '-'.
            if (stringReader.PeekIsNextChar('-'))
            {
                stringReader.Read();
                negative = true;
            }
            uint u;
            if (stringReader.ReadAsUint(out u))
            {
                i = (int)u;
                if (negative)
                    i = -i;
                return true;
            }
            else
            {
                i = 0;
                if (negative)
                    throw new InvalidProgramException("A negative symbol was read but no digits followed it.");
                return false;
            }
        }

        public static bool ReadAsULong(this StringReader stringReader, out ulong ul)
        {
            string digits = stringReader.ReadDigits();
            if (digits == string.Empty)
            {
                ul = 0;
                return false;
            }
            // Parse throws OverflowException above ulong.MaxValue, after the digits are consumed.
            ul = ulong.Parse(digits);
            return true;
        }

        public static bool ReadAsLong(this StringReader stringReader, out long l)
        {
            bool negative = false;
            // The same sign handling as ReadAsInt: a lone '-' is consumed and then throws.
            if (stringReader.PeekIsNextChar('-'))
            {
                stringReader.Read();
                negative = true;
            }
            ulong u;
            if (stringReader.ReadAsULong(out u))
            {
                l = (long)u;
                if (negative)
                    l = -l;
                return true;
            }
            else
            {
                l = 0;
                if (negative)
                    throw new InvalidProgramException("A negative symbol was read but no digits followed it.");
                return false;
            }
        }

        public static char GetCurrentDecimalSeparatorChar()
        {
            // Reads the current culture's separator, so the result can change with the thread's
            // culture.
            string sep = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            if (sep.Length != 1)
                throw new InvalidProgramException("The current decimal separator is not one character in length (" + sep + ")");
            return sep[0];
        }

        public static bool ReadAsChar(this StringReader stringReader, out char c)
        {
            // Read returns -1 at end of input, which maps to false and '\0' here.
            int i = stringReader.Read();
            if (i == -1)
            {
                c = '\0';
                return false;
            }
            c = (char)i;
            return true;
        }

        /// <summary>
        /// Appends to sb without clearing it, so the return value also counts text the caller
        /// already put there.
        /// </summary>
        public static bool ReadUntilWhitespace(this StringReader stringReader, StringBuilder sb)
        {
            // Leading whitespace is skipped first, so the loop only ends on whitespace after at
            // least one char has been appended. The whitespace that ends the word is consumed too.
            stringReader.SkipWhitespace();
            char c;
            while (stringReader.ReadAsChar(out c))
            {
                if (!char.IsWhiteSpace(c))
                    sb.Append(c);
                else
                    return true; // received up until whitespace
            }
            if (sb.Length > 0)
                return true; // received up until end of stream
            else
                return false; // received nothing
        }

        public static string ReadNextWord(this StringReader stringReader)
        {
            StringBuilder sB = new StringBuilder();

            // The bool result is dropped: at end of input, or with only whitespace left, the
            // result is an empty string.
            stringReader.ReadUntilWhitespace(sB);

            return sB.ToString();
        }

        public static bool ReadAsAlpha(this StringReader stringReader, out char c)
        {
            // Peek is checked before Read, so a non-letter is left unconsumed.
            int i = stringReader.Peek();
            if (i != -1)
            {
                char maybeAlpha = (char)i;
                if (char.IsLetter(maybeAlpha))
                {
                    stringReader.Read();
                    c = maybeAlpha;
                    return true;
                }
            }
            c = '\0';
            return false;
        }

        public static bool PeekIsNextCharEnd(this StringReader stringReader)
        {
            return stringReader.Peek() == -1;
        }

        public static bool PeekIsNextChar(this StringReader stringReader, char c)
        {
            return (char)stringReader.Peek() == c;
        }

        public static bool PeekIsNextCharWhiteSpace(this StringReader stringReader)
        {
            return char.IsWhiteSpace((char)stringReader.Peek());
        }

        public static string ReadDigits(this StringReader stringReader)
        {
            StringBuilder sB = new StringBuilder();
            while (char.IsDigit((char)stringReader.Peek()))
                sB.Append((char)stringReader.Read());
            return sB.ToString();
        }

        public static void SkipExpected(this StringReader stringReader, string expected)
        {
            int exLength = expected.Length;
            int i = 0;
            foreach (char c in expected)
            {
                // Chars are consumed one at a time, so on a mismatch the matched prefix is already
                // gone and i gives its length.
                if (stringReader.PeekIsNextChar(c))
                {
                    ++i;
                    stringReader.Read();
                }
                else
                {
                    throw new InvalidProgramException("String is not as expected at character: " + c + " Position: " + i);
                }
            }
        }

        /// <summary>
        /// Consumes input up to and including the first occurrence of expected. If none is found
        /// the reader is left at the end and an exception is thrown. The match test runs before the
        /// end test, so a match at the very end is found. An empty expected string throws
        /// IndexOutOfRangeException at expected[0].
        /// </summary>
        public static void SkipUntilAfter(this StringReader stringReader, string expected)
        {
            int exLength = expected.Length;
            int i = 0;
            do
            {
                char c = (char)stringReader.Read();
                if (c == expected[i])
                {
                    ++i;
                    if (i == exLength)
                        return;
                }
                else
                {
                    // The mismatching char may end a shorter prefix of the pattern.
                    string seen = expected.Substring(0, i) + c;
                    // Falls back to the longest prefix of expected that ends the text just read.
                    // For "aab" on input "aaab": after "aa" the third 'a' fails against 'b', seen
                    // is "aaa", which still ends with "aa", so i stays 2 and the final 'b'
                    // completes the match.
                    while (i > 0 && !seen.EndsWith(expected.Substring(0, i), StringComparison.Ordinal))
                        --i;
                }
            }
            while (!stringReader.PeekIsNextCharEnd());

            throw new InvalidProgramException(string.Format("String {0} was not foud in SkipUntil.", expected));
        }

        /// <summary>
        /// Skips one or more space characters only - used for skipping between elements in a space delimited file for example.
        /// </summary>
        /// <param name="stringReader"></param>
        public static void SkipAnySpace(this StringReader stringReader)
        {
            // Only ' ' is skipped; tabs and newlines stop the loop.
            while (stringReader.PeekIsNextChar(' '))
            {
                stringReader.Read();
            }
        }

        /// <summary>
        /// Skips one or more of space, tab or newline.
        /// </summary>
        /// <param name="stringReader"></param>
        public static void SkipWhitespace(this StringReader stringReader)
        {
            while (stringReader.PeekIsNextCharWhiteSpace())
            {
                stringReader.Read();
            }
        }

        /// <summary>
        /// Consumes chars while each is one of the chars in chars, and returns how many were
        /// consumed. It returns at end of input or at the first char not in the set.
        /// </summary>
        public static uint SkipAnyOfChars(this StringReader stringReader, string chars)
        {
            bool isOneOf = false;
            uint skipped = 0;
            do
            {
                int i = stringReader.Peek();
                if (i == -1)
                {
                    return skipped;
                }
                char c = (char)i;
                isOneOf = chars.Contains(c);
                if (isOneOf)
                {
                    stringReader.Read();
                    ++skipped;
                }
            } while (isOneOf);
            return skipped;
        }

        public static void SkipAnyLetters(this StringReader stringReader)
        {
            while (char.IsLetter((char)stringReader.Peek()))
            {
                stringReader.Read();
            }
        }

        /// <summary>
        /// Performs multi Replace in a string
        /// </summary>
        /// <param name="source"> string source </param>
        /// <param name="oldValues"> a list of string values needs to be changed </param>
        /// <param name="newValues"> a list of new string values </param>
        /// <returns>new string</returns>
        public static string ReplaceMulti(this string source, string[] oldValues, string[] newValues)
        {
            // A null or empty source is returned before the arrays are checked, so mismatched
            // arrays do not throw in that case.
            if (String.IsNullOrEmpty(source))
                return source;

            if (oldValues.Length != newValues.Length)
            {
                throw new ArgumentException(string.Format("oldValues contains {0} items whereas newValues contains {1}",
                    oldValues.Length, newValues.Length));
            }

            if (oldValues.Length == 0)
                return source;

            // Replacements run in order on the result so far, so later pairs also see text put in
            // by earlier ones: old {"a","b"} and new {"b","c"} turn "a" into "c". An empty old
            // value makes string.Replace throw.
            for (int i = 0; i < oldValues.Length; i++)
            {
                source = source.Replace(oldValues[i], newValues[i]);
            }
            return source;
        }

        /// <summary>
        /// Wraps each occurrence of each old value in surroundBefore and surroundAfter: old {"x"}
        /// with "[" and "]" turns "axb" into "a[x]b". Because ReplaceMulti runs in order, text in
        /// the surround strings that matches a later old value is wrapped as well.
        /// </summary>
        public static string ReplaceMultiSurround(this string source, string[] oldValues, string surroundBefore, string surroundAfter)
        {
            string[] newValues = new string[oldValues.Length];
            for (int i = 0; i < oldValues.Length; ++i)
            {
                newValues[i] = string.Format("{0}{1}{2}", surroundBefore, oldValues[i], surroundAfter);
            }

            return ReplaceMulti(source, oldValues, newValues);
        }

        public static string RemoveMulti(this string source, char[] toRemove)
        {
            foreach (char c in toRemove)
                source = source.Replace(c.ToString(), "");
            return source;
        }

        public static string RemoveMulti(this string source, string[] toRemove)
        {
            foreach (string s in toRemove)
                source = source.Replace(s, "");
            return source;
        }

        /// <summary>
        /// Collapses each run of c to a single c and keeps every other char, including repeats of
        /// other chars: "a,,b,,,c" with ',' gives "a,b,c".
        /// </summary>
        public static string RemoveAdjacentDuplicateChars(this string input, char c)
        {
            // The output can only be as long as the input or shorter, so a buffer of input.Length
            // is enough.
            char[] chars = new char[input.Length];
            int size = 0;
            bool wasAdjacentDupe = false;

            foreach (char letter in input)
                if (letter != c || !wasAdjacentDupe) // if this is the first time encountering a run of dupes
                {
                    // then count it
                    chars[size++] = letter;
                    wasAdjacentDupe = (letter == c);
                }

            return new string(chars, 0, size);
        }

        public static long[] SplitCsvAsLong(string csv)
        {
            // Parsing uses the current culture. An empty csv gives one empty item, so Parse throws
            // FormatException.
            return SplitCsvAsString(csv, true).Select(item => long.Parse(item)).ToArray();
        }

        public static int[] SplitCsvAsInt(this string csv)
        {
            return SplitCsvAsString(csv, true).Select(item => int.Parse(item)).ToArray();
        }

        public static double[] SplitCsvAsDouble(string csv)
        {
            return SplitCsvAsString(csv, true).Select(item => double.Parse(item)).ToArray();
        }

        /// <summary>
        /// removeSpace strips every ' ' anywhere, including inside items. Other whitespace is kept.
        /// </summary>
        public static string[] SplitCsvAsString(this string csv, bool removeSpace)
        {
            if (removeSpace)
                csv = csv.Replace(" ", "");
            return csv.Split(',');
        }

        /// <summary>
        /// Also strips any whitespace at beg/end.
        /// </summary>
        /// <param name="csv"></param>
        /// <returns></returns>
        public static string[] SplitCsvAsStringAndTrim(string csv)
        {
            // Spaces are kept at the split so that inner spaces survive, and only the ends of each
            // item are trimmed.
            return SplitCsvAsString(csv, false).Select(item => item.TrimStart().TrimEnd()).ToArray();
        }

        public static string[] SplitEncodedCsv(string csv)
        {
            // Reverses ToStringCsv with encoding: the split happens on real commas first, and only
            // then is each EncodedComma turned back into a comma.
            return SplitCsvAsString(csv, false).Select(item => item.ReplaceEncodedCommas()).ToArray();
        }

        /// <summary>
        /// No spaces.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static string ToStringCsv(this int[] array)
        {
            return array.ToStringCsv(true);
        }

        public static string ReplaceEncodedCommas(this string s)
        {
            return s.Replace(EncodedComma, ",");
        }

        /// <summary>
        /// Each element is written with a trailing comma, and the last comma is then removed; an
        /// empty array gives "". With encoding, {"a,b","c"} gives "a&amp;comma;b,c". The encoding
        /// path calls ToString on each element, so a null element throws there.
        /// </summary>
        public static string ToStringCsv<T>(this T[] array, bool encodeNestedCommas = true)
        {
            StringBuilder sb = new StringBuilder();
            List<T> list = array.ToList<T>();
            if (encodeNestedCommas)
                list.ForEach(x => EncodeCsvAndAppend(sb, x.ToString()));
            else
                list.ForEach(x => sb.AppendFormat("{0},", x));
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        static void EncodeCsvAndAppend(StringBuilder sb, string s)
        {
            // An element that already holds the token could not be told apart from an encoded
            // comma when read back, so it is rejected.
            if (s.Contains(EncodedComma))
                throw new ArgumentException(string.Format("The array contains an element {0} which already uses EncodedComma: {1}", s, EncodedComma));

            sb.Append(s.Replace(",", EncodedComma) + ",");
        }

        /// <summary>
        /// Compresses text and converts it to a string of base64 characters
        /// </summary>
        public static string Compress(this string text)
        {
            // UTF-8 bytes go through CompressToString, and Decompress reverses both steps.
            return CompressToString(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Takes a compressed string and returns it's original uncompressed form
        /// </summary>
        public static string Decompress(this string compressedText)
        {
            return Encoding.UTF8.GetString(DecompressToByte(compressedText));
        }

        /// <summary>
        /// Takes bytes and converts them to compressed base64 text
        /// </summary>
        private static string CompressToString(byte[] buffer)
        {
            // leaveOpen is true so that ms can still be read after the GZipStream is disposed,
            // which is what writes the last of the gzip data.
            MemoryStream ms = new MemoryStream();
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }

            ms.Position = 0;
            MemoryStream outStream = new MemoryStream();

            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            // The output is a 4-byte uncompressed length in the machine's byte order, followed by
            // the gzip data, all in base64. DecompressToByte uses the prefix to size its buffer.
            byte[] gzBuffer = new byte[compressed.Length + 4];
            Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }

        /// <summary>
        /// Takes base64 text created by Compress function and converts it to uncompressed bytes
        /// </summary>
        public static byte[] DecompressToByte(this string compressedText)
        {
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            using (MemoryStream ms = new MemoryStream())
            {
                // The first 4 bytes give the length of the result buffer. Everything after them is
                // copied into ms as the gzip data.
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                // A corrupt or negative length prefix makes this allocation throw. If the data
                // unpacks to more bytes than the prefix says, the extra bytes are not read.
                byte[] buffer = new byte[msgLength];

                ms.Position = 0;
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    // Read is repeated until the buffer is full or the stream ends.
                    // Any part of the buffer it does not reach stays zero.
                    int offset = 0;
                    int read;
                    while (offset < buffer.Length && (read = zip.Read(buffer, offset, buffer.Length - offset)) > 0)
                        offset += read;
                }

                return buffer;
            }
        }

        public static string FileToCompressedString(string filePath)
        {
            // The file bytes are stored as they are, so Decompress can read the result back as
            // text only if the file was UTF-8.
            return CompressToString(File.ReadAllBytes(filePath));
        }

        public static void CompressedStringToFile(string compressed, string targetfilePath)
        {
            byte[] decompressed = DecompressToByte(compressed);
            File.WriteAllBytes(targetfilePath,decompressed);        
        }

        public static string EnsureNewLinesCorrectForEnvironment(this string s)
        {
            // Converts only when the string has no Environment.NewLine at all, so mixed text that
            // already holds one is left alone. Where NewLine is "\n" the test is always false.
            if (s.Contains("\n") && !s.Contains(Environment.NewLine))
                s = s.Replace("\n", Environment.NewLine);
            return s;
        }

        public static string EquiTabSpaceWordsForBrowsers(this string input)
        {
            // Tabs become spaces first, so only spaces separate words. No tabs are inserted,
            // newlines are kept and there are two spaces of padding.
            return input.Replace("\t", " ").EquiTabSpaceWords(false, true, 2);
        }

        /// <summary>
        /// Good for converting a list of words to tab delimited pretty console lines
        /// </summary>
        /// <param name="input"> string.Join("\t", listOfWords) </param>
        /// <param name="insertTab"> Whether to insert a tab between the padded words </param>
        /// <returns> Equispaced words </returns>
        public static string EquiTabSpaceWords(this string input, bool insertTab, bool preserveNewLines, int spacePadding)
        {
            return input.EquiTabSpaceWords(insertTab, preserveNewLines, spacePadding, true);
        }

        public static string EquiTabSpaceWords(this string input, bool insertTab, bool preserveNewLines, int spacePadding, bool trimEnd)
        {
            // A null separator splits on any whitespace, newlines included, so the column width
            // comes from the longest single word. Empty or all-whitespace input leaves no words,
            // and Last throws InvalidOperationException.
            string[] inputWords = input.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

            int largestWord = inputWords.OrderBy(x => x.Length).Last().Length;

            if (preserveNewLines)// preserveNewLines assumes the input is tab separated each time except on a new line
                inputWords = input.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            // A single token is returned unchanged, with no padding or trimming.
            if (inputWords.Length == 1)
                return input;

            largestWord += spacePadding; // add padding at the end of the largest word to ensure better equity in the display cell

            StringBuilder outputSB = new StringBuilder();

            string[] delims = new string[] { Environment.NewLine };
            bool firstIteration = true;
            foreach (string word in inputWords)
            {
                if (!firstIteration)
                {
                    if (insertTab)
                        outputSB.Append('\t');
                }
                else
                    firstIteration = false;

                if (preserveNewLines && word.Contains(Environment.NewLine))
                    AppendWordsToStringBuilder(largestWord, outputSB, delims, word);
                else // default behaviour just pad it out
                    outputSB.Append(word.PadRight(largestWord));
            }

            string output = outputSB.ToString();

            // Drops any tab that ends up directly before a newline, such as one inserted ahead of
            // a token that begins with a line break.
            if (insertTab & preserveNewLines)
                output = output.Replace(string.Format("\t{0}", Environment.NewLine), Environment.NewLine);

            if (trimEnd)
                output = output.TrimEnd();

            return output;
        }

        /// <summary>
        /// Writes a token that holds line breaks: each line but the last is written as it is with a
        /// newline, and only the last is padded. A token that ends in a newline has its empty last
        /// piece dropped and ends with a newline, unpadded.
        /// </summary>
        private static void AppendWordsToStringBuilder(int maxWordSize, StringBuilder sb, string[] delims, string s)
        {
            bool endsWithNewline = s.EndsWith(Environment.NewLine);
            string[] temp = s.Split(delims, StringSplitOptions.None);
            if (endsWithNewline)
                Array.Resize(ref temp, temp.Length - 1);
            for (int i = 0; i < temp.Length - 1; i++)
            {
                sb.Append(temp[i]);
                sb.Append(Environment.NewLine);
            }
            string theEndWord = temp[temp.Length-1];
            if (endsWithNewline)
            {
                sb.Append(theEndWord);
                sb.Append(Environment.NewLine);
            }
            else
                sb.Append(theEndWord.PadRight(maxWordSize));
        }

        public static int CountStringOccurrences(this string text, string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
                return 0;
            int count = 0;
            int i = 0;
            // Counts matches that do not overlap, because the search starts again after each
            // match: "aaaa" with "aa" gives 2. IndexOf(string, int) compares using the current
            // culture.
            while ((i = text.IndexOf(pattern, i)) != -1)
            {
                i += pattern.Length;
                count++;
            }
            return count;
        }

        /// <summary>
        /// Returns an empty array (length 0) if given an empty input. Else returns one csv line for each element of the input.
        /// Because it calls ToStringCsv()
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string[] String2dToString1dCsv(this string[][] input)
        {
            // Each row becomes one comma-separated line, with commas inside elements encoded, so
            // SplitEncodedCsv can read each line back.
            return input.ToList().Select(item => item.ToStringCsv(true)).ToArray();

        }


        public static bool ContainsLetter(this string s)
        {
            // FirstOrDefault gives '\0' when there is no letter, and '\0' is not a letter, so the
            // test cannot give a false positive.
            return s.Where(c => char.IsLetter(c)).FirstOrDefault() != '\0';
        }

        public static string ReplaceNthSpaceWithNewLine( this string input , int numSpaces )
        {
            if (string.IsNullOrEmpty( input ) )
                return input;
            // Consecutive spaces make empty tokens, and these count toward numSpaces like any
            // other token.
            string[] split = input.Split( new char[] { ' ' } );
            int i = 0;
            StringBuilder sB = new StringBuilder();
            foreach (string token in split)
            {
                sB.Append(token);
                // Each line gets numSpaces + 1 tokens: with 2, "a b c d e" becomes "a b c", a
                // newline, then "d e". With 0 each token is on its own line.
                if (i < numSpaces)
                {
                    sB.Append(' ');
                    ++i;
                }
                else
                {
                    sB.Append(Environment.NewLine);
                    i = 0;
                }
            }

            // An empty trim array trims whitespace, which removes the trailing space or newline
            // left after the last token.
            return sB.ToString().TrimEnd(new char[] { });
        }


        public static IEnumerable<string> ExtractStringsBetweenChars(this string input, char left, char right)
        {
            // This only splits on both chars and drops empty pieces, so text outside the pair is
            // returned too: "x[a]y" with '[' and ']' gives "x", "a", "y". As an iterator, the
            // split does not run until enumeration starts.
            string[] splits = input.Split(new char[] { left, right }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string split in splits )
            {
                yield return split;
            }
        }
    }
}
