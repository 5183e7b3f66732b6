namespace ImportWizard
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using NormeRex.Common;
    using NormeRex.Data;
    using NormeRex.Data.Pmc;

    /// <summary>
    /// Provides methods for setting and unsetting the entire row flag.
    /// </summary>
    internal abstract class DataPointFlagToggler : IToggle
    {
        private readonly DataPointReference dataPointReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointFlagToggler"/> class.
        /// </summary>
        /// <param name="dataPointReference">The data point reference.</param>
        protected DataPointFlagToggler(DataPointReference dataPointReference)
        {
            this.dataPointReference = dataPointReference ?? throw new ArgumentNullException(nameof(dataPointReference));
        }

        /// <summary>
        /// Gets the data point reference.
        /// </summary>
        protected DataPointReference DataPointReference => this.dataPointReference;

        /// <inheritdoc />
        public void SetState(bool flagValue)
        {
            Logger.Debug(this.GetStartLogMessage());

            // The subclass returns a zero-based index; the stored list uses one-based row numbers,
            // and the conversion happens in GetUpdatedIndicators.
            var rowNumber = this.GetFlagIndex();

            // Get current indicators.
            var currentIndicators = this.GetCsvSource();

            // Get updated indicators.
            var updatedIndicators = this.GetUpdatedIndicators(currentIndicators, flagValue, rowNumber);

            // Set indicators.
            this.SaveCsvText(updatedIndicators);

            Logger.Debug(this.GetEndLogMessage(flagValue));
        }

        /// <summary>
        /// Gets the zero-based index of the row to flag.
        /// </summary>
        /// <returns>The row index.</returns>
        protected abstract int GetFlagIndex();

        /// <summary>
        /// Gets the current comma-separated list of flagged rows.
        /// </summary>
        /// <returns>The CSV text.</returns>
        protected abstract string GetCsvSource();

        /// <summary>
        /// Saves the updated comma-separated list of flagged rows.
        /// </summary>
        /// <param name="csvText">The CSV text.</param>
        protected abstract void SaveCsvText(string csvText);

        /// <summary>
        /// Gets the message logged before the flag is changed.
        /// </summary>
        /// <returns>The message.</returns>
        protected abstract string GetStartLogMessage();

        /// <summary>
        /// Gets the message logged after the flag is changed.
        /// </summary>
        /// <param name="flagValue">The new flag value.</param>
        /// <returns>The message.</returns>
        protected abstract string GetEndLogMessage(bool flagValue);

        /// <summary>
        /// Setting a flag twice never adds a duplicate, and clearing a flag that is absent changes
        /// nothing. The result is always written back through SaveCsvText, even when nothing
        /// changed.
        /// </summary>
        private string GetUpdatedIndicators(string currentIndicators, bool flagValue, int rowIndex)
        {
            // The stored numbers are one-based, so row index 0 is stored as 1 and index 4 as 5.
            var rowNumber = rowIndex + 1;
            // Invariant culture keeps the list format the same regardless of the user's regional
            // settings.
            var rows = CsvFormatter.ReadCsvToInts(currentIndicators, CultureInfo.InvariantCulture).ToList();
            var isContained = rows.Contains(rowNumber);
            if (flagValue)
            {
                if (!isContained)
                {
                    // New numbers go at the end and are not sorted, so flagging rows 5 and then 2
                    // on "1" gives "1,5,2" (exact separators depend on the formatter).
                    rows.Add(rowNumber);
                }
            }
            else
            {
                if (isContained)
                {
                    // Remove deletes only the first match; an earlier duplicate in the source text
                    // would leave the row still flagged.
                    rows.Remove(rowNumber);
                }
            }

            return CsvFormatter.ConvertToCsv(rows, CultureInfo.InvariantCulture);
        }
    }
}
