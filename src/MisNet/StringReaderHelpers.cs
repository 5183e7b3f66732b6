/*
 * Extension methods that parse text token by token from a StringReader: signed and unsigned
 * integers, decimals with an optional exponent, words, letters and single characters, plus helpers
 * that peek at, skip or demand given input. Each reader reports through a bool and an out value,
 * and on failure it usually consumes nothing, so callers can chain calls and branch. Cases that
 * cannot be backed out of, such as a lone minus sign, throw InvalidProgramException instead.
 * Decimal parsing rebuilds the number as text with the current culture's separator before calling
 * double.Parse.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;

namespace MisNet {
    public static class StringReaderHelpers {
        /// <summary>
        /// Returns false with u = 0 and consumes nothing when the next char is not a digit. A
        /// leading sign is not accepted, and a digit run beyond uint range makes uint.Parse throw
        /// OverflowException.
        /// </summary>
        public static bool ReadAsUint(this StringReader stringReader, out uint u) {
            string digits = ReadDigits(stringReader);
            if (digits == string.Empty) {
                u = 0;
                return false;
            } else {
                u = uint.Parse(digits);
                return true;
            }
        }

        /// <summary>
        /// Only '-' is taken as a sign, so "-42" gives -42. Once the minus is consumed it cannot be
        /// pushed back, so input such as "-x" throws rather than returning false.
        /// </summary>
        public static bool ReadAsInt(this StringReader stringReader, out int i) {
            bool hasMinusSign = false;
            if(PeekIsNextChar(stringReader, '-')) {
                stringReader.Read();
                hasMinusSign = true;
            }

            uint u;
            bool isNumber = ReadAsUint(stringReader, out u);
            if (isNumber) {
                i = (int)u;
                if (hasMinusSign) {
                    i = -i;
                }
                return true;
            } else {
                i = 0;
                if (hasMinusSign)
                    throw new InvalidProgramException("A negative symbol was read but no digits followed it.");

                return false;
            } 
        }

        /// <summary>
        /// Same contract as ReadAsUint but with ulong range: when no digits follow, it returns
        /// false with 0 and consumes nothing.
        /// </summary>
        public static bool ReadAsULong(this StringReader stringReader, out ulong ul) {
            string digits = ReadDigits(stringReader);
            if (digits == string.Empty) {
                ul = 0;
                return false;
            } else {
                ul = ulong.Parse(digits);
                return true;
            }
        }

        /// <summary>
        /// Mirrors ReadAsInt: an optional '-' followed by digits, throwing when the minus has no
        /// digits after it.
        /// </summary>
        public static bool ReadAsLong(this StringReader stringReader, out long l) {
            bool hasMinusSign = false;
            if (PeekIsNextChar(stringReader, '-')) {
                stringReader.Read();
                hasMinusSign = true;
            }

            ulong ul;
            bool isNumber = ReadAsULong(stringReader, out ul);
            if(isNumber) {
                l = (long)ul;
                if (hasMinusSign) {
                    l = -l;
                }
                return true;
            } else {
                l  = 0;
                if (hasMinusSign)
                    throw new InvalidProgramException("A negative symbol was read but no digits followed it.");

                return false;
            }

        }

        /// <summary>
        /// The parse helpers use this as a single char, so a culture whose separator is longer than
        /// one character is rejected up front.
        /// </summary>
        public static char GetCurrentDecimalSeparatorChar() {
            string cs = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            if(cs.Length != 1) {
                throw new InvalidProgramException("The current decimal separator is not one character in length (" + cs + ")");
            }
            return cs[0];
        }

        /// <summary>
        /// Uses the current culture's separator both for reading and for rebuilding, so "2,5"
        /// parses as 2.5 under a comma culture.
        /// </summary>
        public static bool ReadAsDouble(this StringReader stringReader, out double d) {
            return stringReader.ReadAsDouble(GetCurrentDecimalSeparatorChar(), out d);
        }

        /// <summary>
        /// Reads a mantissa; if 'e' or 'E' follows, it skips every consecutive e/E and reads a
        /// signed int exponent, so "1.5e3" gives 1.5 * 10^3 = 1500 and "2E-2" gives 0.02. A '+'
        /// after the e is not read as a sign, so "1e+3" returns false, as does a missing exponent;
        /// in those cases the mantissa and the e stay consumed.
        /// </summary>
        public static bool ReadAsDoubleWithExponent(this StringReader stringReader, out double d) {
            double bottomDouble;
            bool ret = stringReader.ReadAsDouble(GetCurrentDecimalSeparatorChar(), out bottomDouble);

            if (ret) {
                if (PeekIsNextChar(stringReader, 'e') || PeekIsNextChar(stringReader, 'E')) {
                    SkipAnyOfChars(stringReader, "eE");
                    int exponent;
                    if (ReadAsInt(stringReader, out exponent)) {
                        d = bottomDouble * Math.Pow(10, exponent);
                        return true;
                    }
                } else {
                    d = bottomDouble;
                    return true;
                }
            }

            d = 0;
            return false;
        }

        /// <summary>
        /// Consumes one char. At end of input Read returns -1, which yields '\0' and false.
        /// </summary>
        public static bool ReadAsChar(this StringReader stringReader, out char c) {
            int i = stringReader.Read();
            if (i == -1) {
                c = '\0'; // null char
                return false;
            } else {
                c = (char)i;
                return true;
            }
        }

        /// <summary>
        /// Skips leading whitespace, then appends chars to sb until a whitespace char, which is
        /// consumed and dropped. Returns true when whitespace ended the word; otherwise it returns
        /// whether sb holds anything, and that includes text the caller put there before the call.
        /// </summary>
        public static bool ReadUntilWhitespace(this StringReader stringReader, StringBuilder sb) {
            SkipWhitespace(stringReader);
            char c;
            while (ReadAsChar(stringReader, out c)) {
                if (!char.IsWhiteSpace(c)) {
                    sb.Append(c);
                } else {     
                    return true;
                }
            }
            return sb.Length > 0;
        }

        /// <summary>
        /// Returns an empty string at end of input. The whitespace after the word is consumed.
        /// </summary>
        public static string ReadNextWord(this StringReader stringReader) {
            StringBuilder sb = new StringBuilder();
            stringReader.ReadUntilWhitespace(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Consumes the next char only when it is a letter; otherwise nothing is consumed and c is
        /// '\0'.
        /// </summary>
        public static bool ReadAsAlpha(this StringReader stringReader, out char c) {
            int i = stringReader.Peek();
            if (i != -1) {
                char pc = (char)i;
                if (char.IsLetter(pc)) {
                    stringReader.Read();
                    c = pc;
                    return true;
                }
            }
            c = '\0';  // null char
            return false;
        }

        /// <summary>
        /// Reads an optional '-', an integer part and, if decimalSeparator follows, the fraction
        /// digits. It then rebuilds the text with the culture's separator so that double.Parse
        /// reads it under the current culture: with '.' as decimalSeparator in a ',' culture,
        /// "3.25" becomes "3,25" and parses to 3.25.
        /// </summary>
        public static bool ReadAsDouble(this StringReader stringReader, char decimalSeparator, out double d) {
            long l;
            StringBuilder dstr = new StringBuilder();
            // Peeked before ReadAsLong consumes the sign, because "-0.5" reads l = 0 and the minus
            // would otherwise be lost, giving 0.5.
            bool hasMinusSign = PeekIsNextChar(stringReader, '-');

            if (stringReader.ReadAsLong(out l)) {
                if (hasMinusSign && l == 0)
                    dstr.Append('-');
                dstr.Append(l.ToString());

                // A separator with no digits after it is consumed but adds nothing, so "7." yields
                // 7.
                if (PeekIsNextChar(stringReader, decimalSeparator)) {
                    stringReader.Read();
                    string fraction = stringReader.ReadDigits();
                    if (fraction != string.Empty) {
                        dstr.Append(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        dstr.Append(fraction);
                    }
                }
               
                d = double.Parse(dstr.ToString());
                return true;
            } else {
                // Input such as ".5" has no integer part, so it throws here instead of returning
                // false.
                if (PeekIsNextChar(stringReader, decimalSeparator))
                    throw new InvalidProgramException("There are no digits before the decimal separator. ");

                d = 0;
                return false;
            }
        }

        public static bool PeekIsNextCharEnd(this StringReader stringReader) {
            return stringReader.Peek() == -1;
        }

        /// <summary>
        /// At end of input Peek's -1 casts to 0xFFFF, which ordinary characters do not equal, so
        /// end of input reads as no match.
        /// </summary>
        public static bool PeekIsNextChar(this StringReader stringReader, char c) {
            return (ushort)stringReader.Peek() == c;
        }

        public static bool PeekIsNextCharWhiteSpace(this StringReader stringReader) {
            return char.IsWhiteSpace((char)stringReader.Peek());
        }

        public static string ReadDigits(this StringReader stringReader) {
            StringBuilder sb = new StringBuilder();
            while (char.IsDigit((char)stringReader.Peek())) {
                sb.Append((char)stringReader.Read());

            }
            return sb.ToString();
        }

        /// <summary>
        /// Consumes expected one char at a time and throws at the first mismatch. The matched
        /// prefix stays consumed, and the Position in the message is that prefix's length.
        /// </summary>
        public static void SkipExpected(this StringReader stringReader, string expected) {
            int total = expected.Length;
            int position = 0;
            foreach (char c in expected) {
                if (PeekIsNextChar(stringReader, c)) {
                    position += 1;
                    stringReader.Read();
                } else {
                    throw new InvalidProgramException("String is not as expected at character: " + c + " Position: " + position);
                }
            }
        }

        /// <summary>
        /// Consumes through the first occurrence of expected. Throws when the input ends before a
        /// match.
        /// </summary>
        public static void SkipUntilAfter(this StringReader stringReader, string expected) {
            int total = expected.Length;
            int position = 0;

            // position counts how many leading chars of expected the most recent input currently
            // matches.
            while (true) {
                int nextChar = stringReader.Read();

                // At end of input Read returns -1, which equals no char value, so it always counts
                // as a mismatch.
                if (nextChar == expected[position]) { //match
                    position += 1;
                    if (position == total) { return; }

                } else {
                    // The mismatching char may end a shorter prefix of the pattern.
                    string seen = expected.Substring(0, position) + (char)nextChar;
                    // Backs position off to the longest prefix of expected that still ends the
                    // seen text. For expected "aab" and input "aaab", the third 'a' mismatches at
                    // position 2; "aaa" still ends with "aa", so position stays 2 and the
                    // following 'b' completes the match.
                    while (position > 0 && !seen.EndsWith(expected.Substring(0, position), StringComparison.Ordinal)) {
                        position -= 1;
                    }
                }
                
                // Checked after the current char is handled, so a match completed by the last char
                // has already returned above.
                if(stringReader.PeekIsNextCharEnd()) 
                    break;
            }

            throw new InvalidProgramException(string.Format("String {0} was not foud in SkipUntil.", expected));
        }

        /// <summary>
        /// Skips only the space character, unlike SkipWhitespace, which also skips tabs and line
        /// breaks.
        /// </summary>
        public static void SkipAnySpace(this StringReader stringReader) {
            while (stringReader.PeekIsNextChar(' ')) {
                stringReader.Read();
            }
        }

        public static void SkipWhitespace(this StringReader stringReader) {
            while (stringReader.PeekIsNextCharWhiteSpace()) {
                stringReader.Read();
            }
        }

        //returns the total count of chars skipped
        public static uint SkipAnyOfChars(this StringReader stringReader, string chars) {
            // chars must name at least one character; null or empty throws ArgumentException.
            if (string.IsNullOrEmpty(chars)) {
                throw new ArgumentException(chars);
            }

            bool success = false;
            UInt32 count = 0;
            // Stops at end of input or at the first char not in chars. Skipping "eE" over "eEx"
            // returns 2 and leaves 'x' next.
            do {
                int nextChar = stringReader.Peek();
                if (nextChar == -1) return count;
                char nc = (char)nextChar;
                success = chars.Contains(nc);

                if (success) {
                    stringReader.Read();
                    count++;
                }
            } while (success);
            return count;
        }

        public static void SkipAnyLetters(this StringReader stringReader) {
            while (char.IsLetter((char)stringReader.Peek())) {
                stringReader.Read();
            }

        }

        /// <summary>
        /// Reading past the end returns -1 without throwing, so asking for more chars than remain
        /// just consumes the rest.
        /// </summary>
        public static void SkipNChars(this StringReader stringReader, int numChars) {
            for (int i = 0; i < numChars; i++) {
                stringReader.Read();
            }
        }

  
    }
}
