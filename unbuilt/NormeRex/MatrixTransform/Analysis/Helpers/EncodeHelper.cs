namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    /// <summary>
    /// Only commas are encoded, so a label with a comma decimal separator like "1,5" becomes
    /// "1%2C5"; any other character passes through unchanged and a null label returns null.
    /// </summary>
    public static class EncodeHelper
    {
        // "%2C" are the enocded localized decimals at "en" culture (non-invariant)
        private const string EncodedDecimalComaSeparator = "%2C";

        /// <summary>
        /// Encodes a label used by Chart.
        /// </summary>
        /// <param name="label">Label to encode.</param>
        /// <returns>An encoded label to use by Chart</returns>
        public static string EncodeLabel(string label)
        {
            // need to encode a label that uses "," decimal separator (Excluding Compound/Plate name)
            return label?.Replace(",", EncodedDecimalComaSeparator);
        }
    }
}
