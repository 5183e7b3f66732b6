/*
 * Holds the shared texts and the default log base for checking curve-fit axis settings: quoted
 * axis-unit names, log-base setting names, and format strings whose placeholders take a setting
 * name and a limit or a condition.
 */
namespace NormeRex.PlugIns
{
    public static class CurveFitConstants
    {
        /// <summary>
        /// Each unit name carries its own single quotes, so the quotes appear in the message when
        /// the name fills {0} of a format string.
        /// </summary>
        public const string XAxisMajorUnits = "'X Axis Major Units'";
        public const string XAxisMinorUnits = "'X Axis Minor Units'";
        public const string YAxisMajorUnits = "'Y Axis Major Units'";
        public const string YAxisMinorUnits = "'Y Axis Minor Units'";
        public const int DefaultLogBaseValue = 10;
        public const string ParseErrorFormatString = "{0} have incorrect format. Only double or integer values accepted.";
        public const string AxisUnitsErrorFormatString = "{0} for logarithmic axis should be greater or equal to {1} value.";
        /// <summary>
        /// For example, string.Format(ConditionValidationErrorFormatString, XAxisLogBaseName,
        /// LogAxisBaseConditionMessage) yields "X Axis Log Base have incorrect format. Value should
        /// be equal or greater than 2."
        /// </summary>
        public const string ConditionValidationErrorFormatString = "{0} have incorrect format. Value should be {1}";
        public const string LogAxisBaseConditionMessage = "equal or greater than 2.";
        public const string XAxisLogBaseName = "X Axis Log Base";
        public const string YAxisLogBaseName = "Y Axis Log Base";
    }
}
