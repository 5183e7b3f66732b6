/*
 * Holds the fixed string values for analysis output: default table names and ids, column headers,
 * separators, placeholder texts, and the type names and default ids for fit equations. They are
 * grouped by nested static classes and hold no logic or state. Because they are const, their
 * values are compiled into every caller, so a changed value only reaches code that is rebuilt.
 */
namespace NormeRex.Data.Analysis
{
    public static class Constants
    {
        public static class Tables
        {
            public const string GoodnessMeasuresTableDefaultName =  "GoodnessMeasuresTable";
            public const string CoefficientsTableDefaultName = "CoefficientsTable";
            public const string CurveDataTableDefaultName = "CurveDataTable";
            public const string FitEvaluationTableDefaultName = "FitEvaluationTable";
            public const string BestFitResultsTableDefaultName = "BestFitResultsTable";

            /// <summary>
            /// Each default id is the related table name shortened, with "1" appended.
            /// </summary>
            public const string GoodnessTableDefaultId = "GoodnessTable1";
            public const string CoefficientTableDefaultId = "CoefficientTable1";
            public const string FitEvaluationTableDefaultId = "FitEvaluationTable1";

            /// <summary>
            /// The column header text is "Rank", not "Position".
            /// </summary>
            public const string PositionColumnName = "Rank";
            public const string PositionSplitter = "#";
            /// <summary>
            /// Matches the invariant-culture text of double.NaN.
            /// </summary>
            public const string NanString = "NaN";
            /// <summary>
            /// A bare comma; LabelsComaSeparator below adds a trailing space for readable label
            /// lists.
            /// </summary>
            public const string ComaSeparator = ",";
            /// <summary>
            /// "Flagged" and "(NA)" are separate marker texts and differ from the top-level
            /// NotAvailable value "N/A", so they cannot be swapped for one another.
            /// </summary>
            public const string FlaggedValue = "Flagged";
            public const string NaValue = "(NA)";
            public const string XySeparatorSemicolon = ";";
            public const string LabelsComaSeparator = ", ";

            public static class DRC
            {
                public const string TableName = "DoseResponseCurvesTable";
                public const string FitTableName = "DoseResponseCurvesFitTable";
                public const string DataTablesName = "DoseResponseCurveDataTables";
            }

            public static class FitEquation
            {
                public const string TypeName = "FitEquation";
                public const string WithValuesTypeName = "FitEquationWithValues";
                public const string InverseTypeName = "FitEquationInverse";
                public const string InverseWithValuesTypeName = "FitEquationInverseWithValues";
                /// <summary>
                /// Each default id is the matching type name with "1" appended, for example
                /// "FitEquationWithValues" becomes "FitEquationWithValues1".
                /// </summary>
                public const string WithValuesDefaultId = "FitEquationWithValues1";
                public const string InverseWithValuesDefaultId = "FitEquationInverseWithValues1";
            }

            public static class SimpleCurveFit
            {
                /// <summary>
                /// The error header reads "+/- Error" with spaces around the sign.
                /// </summary>
                public const string ValueColumnHeader = "Value";
                public const string CoefficientErrorsColumnHeader = "+/- Error";
            }
        }

        /// <summary>
        /// Written where a name or id is missing (ReportItemGeneratorBase's report element generation log).
        /// </summary>
        public const string NotAvailable = "N/A";
    }
}
