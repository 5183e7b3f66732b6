namespace AssayRun
{
    /// <summary>
    /// How a reported number is written: to a number of significant figures, of decimal places, or
    /// in exponent form with a number of decimal places.
    /// </summary>
    public class NumberFormattingOptions
    {
        public enum FormatMethod
        {
            SignificantFigures,
            DecimalPlaces,
            Exponent
        }

        NumberFormattingOptions(FormatMethod method, int places)
        {
            this.Method = method;
            this.Places = places;
        }

        public FormatMethod Method { get; private set; }

        public int Places { get; private set; }

        public static NumberFormattingOptions SigFigs(int sigFigs)
        {
            return new NumberFormattingOptions(FormatMethod.SignificantFigures, sigFigs);
        }

        public static NumberFormattingOptions DecimalPlaces(int decimalPlaces)
        {
            return new NumberFormattingOptions(FormatMethod.DecimalPlaces, decimalPlaces);
        }

        public static NumberFormattingOptions Exponent(int decimalPlaces)
        {
            return new NumberFormattingOptions(FormatMethod.Exponent, decimalPlaces);
        }

        public static NumberFormattingOptions ZeroDecimalPlaces()
        {
            return DecimalPlaces(0);
        }
    }
}
