/*
 * Stores the two log strings given at construction and returns them unchanged through read-only
 * properties.
 */
using NormeRex.PlugIns;

namespace NormeRex.PlugIns.Packages
{
    public class PlainTextLogs : IPlainTextLogs
    {
        private readonly string calculationLogs;

        private readonly string errorLogs;

        /// <summary>
        /// Neither argument is checked, so a null is stored and later returned as given.
        /// </summary>
        public PlainTextLogs(string calculationLogs, string errorLogs)
        {
            this.calculationLogs = calculationLogs;
            this.errorLogs = errorLogs;
        }

        public string CalculationLogs => this.calculationLogs;

        public string ErrorLogs => this.errorLogs;
    }
}
