/*
 * Formats a byte count as text in B, KB, MB or GB, dividing by 1024 at each step. Every overload
 * converts its argument to long and calls Format(long).
 */
namespace NormeRex.Desktop.Performance
{
    internal static class BinarySizeFormatter
    {
        public static string Format(double bytes) => Format((long)bytes);

        public static string Format(int bytes) => Format((long)bytes);

        public static string Format(uint bytes) => Format((long)bytes);

        public static string Format(ulong bytes) => Format((long)bytes);

        public static string Format(long bytes)
        {
            double fsize = bytes;

            // Values under 1024, including negative ones, come back as whole bytes, e.g. 500 gives
            // "500B".
            if (fsize < 1024)
            {
                return string.Format("{0:F0}B", fsize);
            }

            // Each later step keeps two decimals in the current culture. For example, 1536 / 1024
            // = 1.5 gives "1.50KB".
            fsize /= 1024f;

            if (fsize < 1024)
            {
                return string.Format("{0:F2}KB", fsize);
            }

            fsize /= 1024f;

            if (fsize < 1024)
            {
                return string.Format("{0:F2}MB", fsize);
            }

            // Anything of 1024MB or more ends as GB, with no larger unit.
            fsize /= 1024f;

            return string.Format("{0:F2}GB", fsize);
        }
    }
}
