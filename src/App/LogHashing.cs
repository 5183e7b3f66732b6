/*
 * Computes and checks checksums over log text through HashOps. A master's text is the names of its
 * entries joined with no separator. Empty text counts as valid only when the checksum is also
 * empty.
 */
using System.Linq;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Models;

namespace App
{
    internal static class LogHashing
    {
        public static string ComputeChecksum(LogMaster master)
        {
            return ComputeChecksum(ReadText(master));
        }

        public static string ComputeChecksum(string text)
        {
            return HashOps.CreateStringHash(text);
        }

        public static bool IsValid(LogMaster master)
        {
            return IsValid(ReadText(master), master.MasterChecksum);
        }

        public static bool IsValid(string text, string checksum)
        {
            // An empty master built with an empty checksum passes this check without any hashing.
            return string.IsNullOrEmpty(text) ? string.IsNullOrEmpty(checksum) : VerifyHash(text, checksum);
        }

        private static bool VerifyHash(string text, string checksum)
        {
            return HashOps.IsHashValid(text, checksum);
        }

        private static string ReadText(LogMaster master)
        {
            LogMasterLog[] log = master.Log;
            // A null or empty entry array gives an empty string, not null.
            if (!(log?.Any() ?? false))
            {
                return "";
            }

            return string.Join("", master.Log.Select(entry => entry.Name));
        }
    }
}
