using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;

namespace NormeRex.Security.Common
{
    public static class HashOps
    {
        [SuppressMessage("Microsoft.Security", "CA5350:Do Not Use Weak Cryptographic Algorithms",
            Justification = "Usage is just for quick comparison.")]
        /// <summary>
        /// Creates a SHA256 hash code of the text
        /// </summary>
        /// <param name="unHashedString"></param>
        /// <returns>Returns base64 hash code</returns>
        public static string CreateStringHash(string unHashedString)
        {
            var unicode = Encoding.Unicode.GetBytes(unHashedString);
            var managed = new SHA256Managed();

            var hashCode = managed.ComputeHash(unicode);
            var hashCodeString = Convert.ToBase64String(hashCode);
            managed.Clear();
            return hashCodeString;
        }

        /// <summary>
        /// Compares the hashCode to the existing text
        /// </summary>
        /// <param name="content"></param>
        /// <param name="hashCodeString"></param>
        /// <returns>True if string content matches hash code</returns>
        public static bool IsHashValid(string content, string hashCodeString)
        {
            if (string.IsNullOrEmpty(hashCodeString) || hashCodeString.Length != 44)
                return false;

            if (content == null)
                return false;

            byte[] unicode = Encoding.Unicode.GetBytes(content);
            byte[] existingHashCode;
            try
            {
                existingHashCode = Convert.FromBase64String(hashCodeString);
            }
            catch (FormatException)
            {
                return false;
            }

            var managed = new SHA256Managed();

            var hashCode = managed.ComputeHash(unicode);
            var compareResult = false;
            for (var i = 0; i < hashCode.Length; i++)
            {
                if (hashCode[i] != existingHashCode[i])
                {
                    compareResult = true;
                    break;
                }
            }

            managed.Clear();
            return !compareResult;
        }
        /// <summary>
        /// Gives a string with a hash code at the end, it checks to see if the string has been changed.
        /// </summary>
        /// <param name="stringWithHash">The string containing the original string and hash code on the end of it.</param>
        /// <param name="originalStr">The original string, output by reference.</param>
        /// <returns>If the original string has changed, returns true.</returns>
        public static bool IsStringCorrupted(string stringWithHash, out string originalStr)
        {
            if (stringWithHash.Length < 45)
            {
                originalStr = null;
                return true;
            }

            var newHashCode = stringWithHash.Substring(stringWithHash.Length - 44);
            var unHashedString = stringWithHash.Substring(0, stringWithHash.Length - 44);

            byte[] existingHashCode;
            try
            {
                existingHashCode = Convert.FromBase64String(newHashCode);
            }
            catch (FormatException)
            {
                originalStr = null;
                return true;
            }
            byte[] unicode = Encoding.Unicode.GetBytes(unHashedString);

            var managed = new SHA256Managed();

            var hashCode = managed.ComputeHash(unicode);
            var compareResult = false;
            for (var i = 0; i < hashCode.Length; i++)
            {
                if (hashCode[i] != existingHashCode[i])
                {
                    compareResult = true;
                    break;
                }
            }
            if (!compareResult)
            {
                originalStr = unHashedString;
            }
            else
            {
                originalStr = null;
            }

            managed.Clear();

            //compareResult is the bool of if the string is corrupted
            return compareResult;
        }
    }
}
