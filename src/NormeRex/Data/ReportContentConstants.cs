namespace NormeRex.Data
{
    /// <summary>
    /// Report content specific constants
    /// </summary>
    public static class ReportContentConstants
    {
        /// <summary>
        /// The unique name for the macro sheet name that is used to repeat report sheets for each analyte
        /// </summary>
        public const string AnalyteMacroSheetName = "{AnalyteName}";

        /// <summary>
        /// The name of the Information worksheet
        /// </summary>
        public const string InformationSheetName = "Information";

        /// <summary>
        /// The name of the tabular data contained in the Sample Table.
        /// e.g. Sheet="Information" Table="SampleTable".
        /// </summary>
        public const string SampleTable = "SampleTable";

        /// <summary>
        /// The name of the tabular data contained in the Matrix Table.
        /// e.g. Sheet="Information" Table="MatrixTable".
        /// </summary>
        public const string MatrixTable = "MatrixTable";

        /// <summary>
        /// The name of the tabular data contained in the Validations Table.
        /// e.g. Sheet="Information" Table="ValidationsTable".
        /// </summary>
        public const string ValidationsTable = "ValidationsTable";

        /// <summary>
        /// The prefix for at least four "Validations" table rows. The first four rows are reserved for pre-defined validations.
        /// </summary>
        public const string Validation = "Validation";

        /// <summary>
        /// The seach keyword to indicate that validation has passed
        /// </summary>
        public const string ValidationPassKeyword = "Pass";

        /// <summary>
        /// The seach keyword to indicate that validation has failed
        /// </summary>
        public const string ValidationFailKeyword = "Fail";

        /// <summary>
        /// The name of the tabular data contained in the Evaluations Table.
        /// e.g. Sheet="Information" Table="EvaluationsTable".
        /// </summary>
        public const string EvaluationsTable = "EvaluationsTable";

        /// <summary>
        /// The prefix for at least four "Evaluations" table rows. The first four rows are reserved for pre-defined evaluations.
        /// </summary>
        public const string Evaluation = "Evaluation";

        /// <summary>
        /// The name of the Advice table.
        /// e.g. Sheet="Information" Table="AdviceTable".
        /// </summary>
        public const string Advice = "Advice";

        /// <summary>
        /// The format for the advice-specific error messages
        /// </summary>
        public const string AdviceErrorMessage = "{{{0} - {1} is invalid: {2}}}";

        /// <summary>
        /// The format for the Advice without Message specified error message
        /// </summary>
        public const string AdviceWithoutMessageSpecifiedErrorMessage = "{0} - {1} Message is not defined. Please specify an Advice Message for this case or remove the condition and try again.";

        /// <summary>
        /// The format for the "expression is not specified" error message
        /// </summary>
        public const string NotSpecifiedExpressionErrorMessage = "{0} - {1} Expression is not defined. Please specify a {2} expression or remove the condition and try again.";

        /// <summary>
        /// The name of the well layout worksheet.
        /// e.g. Sheet="Layout" Table="1".
        /// </summary>
        public const string Layout = "Layout";

        /// <summary>
        /// The name of the matrix view report element.
        /// </summary>
        public const string MatrixView = "MatrixView";

        /// <summary>
        /// The name of the user notes report element.
        /// </summary>
        public const string Notes = "Notes";

        /// <summary>
        /// The name of the histogram report element.
        /// </summary>
        public const string Histogram = "Histogram";

        /// <summary>
        /// The name of the Measurement MetaData element
        /// </summary>
        public const string MeasurementMetaData = "MeasurementMetaData";

        /// <summary>
        /// The name of the Text element
        /// </summary>
        public const string Text = "Text";

        /// <summary>
        /// The name of the XML Feed element.
        /// </summary>
        public const string TransformContent = "TransformContent";

        /// <summary>
        /// The name of the XY scatter plot report element.
        /// </summary>
        public const string ScatterPlotXY = "ScatterPlotXY";

        /// <summary>
        /// The name of the Script element
        /// </summary>
        public const string Script = "Script";

        /// <summary>
        /// The name of the Advice Table element
        /// </summary>
        public const string AdviceTable = "AdviceTable";

        /// <summary>
        /// The name of the Curve Overlay report element.
        /// </summary>
        public const string CurveOverlay = "CurveOverlay";

        /// <summary>
        /// The name of the Measurement MetaData element that holds electronic signatures information
        /// </summary>
        public const string MetaDataMainFileName = "DataFilename";

        /// <summary>
        /// The background validation success color
        /// </summary>
        public const string ReportSuccessColor = "#EBF1DE";

        /// <summary>
        /// The background validation failure color
        /// </summary>
        public const string ReportFailBackgroundColor = "#F2DCDB";

        /// <summary>
        /// The text color for failed validation case
        /// </summary>
        public const string ReportFailTextColor = "Red";

        #region Import Certification related (text, values, constants)

        /// <summary>
        /// The text color for Import Certification block
        /// </summary>
        public const string ImportCertificationDefaultTextColor = "Black";

        /// <summary>
        /// The max count of characters that can fit a row in an Import Certification table in 2 lines
        /// </summary>
        public const int ImportCertificationPrimaryRowMaxCharacters = 65;

        /// <summary>
        /// The max count of characters that can fit a row in an Import Certification table in three lines
        /// </summary>
        public const int ImportCertificationSecondaryRowMaxCharacters = 61;

        /// <summary>
        /// The first level indent for certification file path and user name/date time when the name is too long
        /// is used when the column header width is used (first level)
        /// </summary>
        public const string ImportCertificationIndentLevel1 = "                    ";

        /// <summary>
        /// The indent for certification file path and user name/date time when the name is too long
        /// is used when the column header width is capped and the wrapped content
        /// is used when
        /// </summary>
        public const string ImportCertificationIndentLevel2 = "                        ";

        /// <summary>
        /// The format text used when Enhanced Security is disabled
        /// </summary>
        public const string ImportCertificationESIsDisabled = "{0}Enhanced Security feature is not enabled.\n{0}Authenticity of data is NOT confirmed.";

        /// <summary>
        /// The format text used when electronic signatures feature is not enabled
        /// </summary>
        public const string ImportCertificationNotConfigured = "{0}Measurement import certification is not configured.\n{0}Authenticity of data is NOT confirmed.";

        /// <summary>
        /// The physical/logical name
        /// (IE58_QC_2020-03-27_11-24-52.txt/Linear Action Control)
        /// </summary>
        public const string ImportCertificationImportCertified = "Source: {0}.";

        /// <summary>
        /// The row header for process name
        /// </summary>
        public const string CertificateProcessKey = "Process";
        /// <summary>
        /// The row header for process name
        /// </summary>
        public const string CertificateProcessDescription = "Origin";

        /// <summary>
        /// The row header for user name
        /// </summary>
        public const string CertificateUserNameKey = "UserName";
        /// <summary>
        /// The row header for user name
        /// </summary>
        public const string CertificateUserNameDescription = "User";

        /// <summary>
        /// The row header for time when certificate was taken
        /// </summary>
        public const string CertificateFileCreationDateTimeKey = "DateTime";
        /// <summary>
        /// The row header for time when certificate was taken
        /// </summary>
        public const string CertificateFileCreationDateTimeDescription = "Created";
        #endregion
    }
}
