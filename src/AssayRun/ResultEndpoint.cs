namespace AssayRun
{
    /// <summary>
    /// One reported result: a number with the way it is written, or a text (a label, NA, a
    /// flagged well) with no number.
    /// </summary>
    public partial class ResultEndpoint
    {
        public const string NATEXT = "NA";
        public const string FLAGGEDTEXT = "Flagged";

        readonly double? value;
        readonly string label;

        public ResultEndpoint(double value, NumberFormattingOptions numberFormattingOptions)
        {
            // A number that is not a number (a flagged well read as NaN) is reported as NA.
            if (!double.IsNaN(value))
                this.value = value;
            this.NumberFormattingOptions = numberFormattingOptions;
        }

        public ResultEndpoint(string label)
        {
            this.label = label;
        }

        public bool HasValue => this.value.HasValue;

        /// <summary>
        /// NaN when the result is a text (NA, flagged, a label).
        /// </summary>
        public double Value => this.value ?? double.NaN;

        public NumberFormattingOptions NumberFormattingOptions { get; private set; }

        public string Colour { get; set; }

        public string BackColour { get; set; }

        public string ReportedResult
        {
            get
            {
                if (this.value.HasValue)
                    return NumberFormattingHelpers.Format(this.value.Value, this.NumberFormattingOptions ?? NumberFormattingOptions.SigFigs(4));
                return this.label ?? NATEXT;
            }
        }

        public static ResultEndpoint CreateNA()
        {
            return new ResultEndpoint(NATEXT);
        }

        public bool IsNA()
        {
            return !this.HasValue && this.ReportedResult == NATEXT;
        }

        public static ResultEndpoint CreateFlagged()
        {
            return new ResultEndpoint(FLAGGEDTEXT);
        }
    }
}
