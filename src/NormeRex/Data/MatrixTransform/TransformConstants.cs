using NormeRex.Data.Xml;

namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// References known data used within transformations
    /// </summary>
    public static class TransformConstants
    {

        /// <summary>
        /// Sample type ID value used on an Expression Transform which runs on all positions
        /// or <see cref="NormeRex.Data.Xml.ProtocolParametersSampleType.AnySampleType"/>
        /// </summary>
        public const int DefaultSampleTypeId = 0;

        /// <summary>
        /// Default variable if expression is not specified; the inout value is directla assigned to the results column
        /// </summary>
        public const string DefaultExpression = PrimaryVariableName;

        /// <summary>Variable used for the primary data used in transforms</summary>
        public const string PrimaryVariableName = "x";

        /// <summary>Variable used for the Secondary data used in transforms</summary>
        public const string SecondaryVariableName = "y";

        /// <summary>Variable used for the Tertiary data used in transforms</summary>
        public const string TertiaryVariableName = "z";

        /// <summary>
        /// Variable used as the paired calibrator position value in a calibration.
        /// </summary>
        public const string MinCalibratorVariable = "miny";

        /// <summary>
        /// Variable used as the value of the paired calibrator position in a calibration.
        /// </summary>
        public const string MaxCalibratorVariable = "maxy";

        /// <summary>
        /// Assay Run Details - column name for calibrator sample name
        /// </summary>
        public const string CalibratorColumnName = "Calibrator";

        /// <summary>
        /// Assay Run Details - column name for sample name
        /// </summary>
        public const string SampleColumnName = "Sample";

        /// <summary>
        /// Assay Run Details - column name for sample number
        /// </summary>
        public const string SampleNumberColumnName = "Number";

        /// <summary>
        /// Column name for position list
        /// </summary>
        public const string PositionsColumnName = "Positions";

        /// <summary>
        /// Assay Run Details - Qualification status column name
        /// </summary>
        public const string QualificationColumnName = "Qualification";

        /// <summary>
        /// Assay Run Details - 'Raw' column name
        /// </summary>
        public const string RawColumnName = "Raw";

        /// <summary>
        /// Assay Run Details - Raw (itm) average column name
        /// </summary>
        public const string RawAverageColumnName = RawColumnName + " (Average)";

        /// <summary>
        /// Assay Run Details - Raw (itm) standard deviation column name
        /// </summary>
        public const string RawSdRawColumnName = "SD (" + RawColumnName + ")";

        /// <summary>
        /// Assay Run Details - Raw (itm) pCV column name
        /// </summary>
        public const string RawPcvColumnName = "%CV" + " (" + RawColumnName + ")";

        /// <summary>
        /// Assay Run Details - Raw (itm) standard error column name
        /// </summary>
        public const string RawStandardErrorRawColumnName = "SEM" + " (" + RawColumnName + ")";

        /// <summary>
        /// The name in the column header for a column containing average values
        /// </summary>
        public const string AverageColumnFormat = "{0}" + "\r\n(" + "Average" + ")";

        /// <summary>
        /// The format for the column header containing Coefficient of Variation (%) values.
        /// </summary>
        public const string PcvColumnFormat = "{0}" + "\r\n(" + "%CV" + ")";

        /// <summary>
        /// The format for the column header containing Standard Deviation values.
        /// </summary>
        public const string SDColumnFormat = "{0}" + "\r\n(" + "SD" + ")";

        /// <summary>
        /// The format for the column header containing %CV of the calculated fit (QC) values.
        /// </summary>
        public const string CalculatedPcvColumnNameFormat = "%CV" + "\r\n(" + "{0}" + " Calc.)";

        /// <summary>
        /// In a QC result, the standard error of the calculated concentration.
        /// </summary>
        public const string CalculatedStandardErrorColumnName = "SEM" + " (Conc. Calculated)";

        /// <summary>
        /// Assay Run Details - Percent accuracy column name
        /// </summary>
        public const string PercentAccuracyColumnName = "% Accuracy";

        /// <summary>
        /// Assay Run Details - Concentration column name
        /// </summary>
        public const string ConcentrationColumnName = "Concentration";

        /// <summary>
        /// The concentration column name for ARD that appears on the General Curve Fit
        /// </summary>
        public const string ConcentrationColumnNameShort = "Conc.";

        /// <summary>
        /// Gets or sets the name of the column that contains dose values
        /// </summary>
        public const string DoseResponseDosesColumnName = "Dose";

        /// <summary>
        /// The image type used when a measurement position or curve fit fails validation.
        /// </summary>
        public const StockImageType FailImage = StockImageType.Cross16;

        /// <summary>
        /// The image type used when a measurement position calculation generated a value of "Error".
        /// </summary>
        public const StockImageType ErrorImage = StockImageType.Question16;

        /// <summary>
        /// The background color for a measurement position where the curve fit or a position's results fail validation.
        /// </summary>
        public const string ValidationFailBackColor = "Yellow";

        /// <summary>
        /// The text color for a measurement position where the curve fit or a position's results resulted in a calculation of an error.
        /// </summary>
        public const string ValidationErrorColor = "Red";
    }
}
