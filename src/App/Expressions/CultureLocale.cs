/*
 * Supplies the list separator for the current thread's culture. It is computed once at
 * construction and again on each AdjustCulture call; between calls it keeps its old value even if
 * the thread culture changes.
 */
namespace App.Expressions
{
    using NormeRex.Data;
    using NormeRex.PlugIns.Expressions;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// Handles specifics such as this list separator.
    /// </summary>
    internal class CultureLocale : ILocale
    {
        private string listSeparator;

        public CultureLocale()
        {
            this.AdjustCulture();
        }

        public string ListSeparator
        {
            get
            {
                return this.listSeparator;
            }

            private set
            {
                this.listSeparator = value;
            }
        }

        /// <summary>
        /// Call this after the thread culture changes so that ListSeparator follows the new
        /// culture.
        /// </summary>
        public void AdjustCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;

            this.ListSeparator = NormeRex.Data.CsvFormatter.DetermineListSeparator(culture);
        }
    }
}
