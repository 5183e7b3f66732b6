namespace NormeRex.Analysis.Core.Generators
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using NormeRex.Analysis.Core.Helpers;
	using NormeRex.Analysis.Core.Generators.GeneratorBases;
	using NormeRex.Data.Analysis;
	using NormeRex.Data.Report;
	using NormeRex.Data.Xml;
	using NormeRex.PlugIns;
	using NormeRex.PlugIns.CalculationLogging;

	/// <summary>
	/// A validation table generator.
	/// </summary>
	public class ValidationTableGenerator : DataProcessingTableBase
    {
        private readonly ValidationsTableReport _validationTable;

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationTableGenerator"/> class.
		/// </summary>
		/// <param name="generatorContext">The generator context.</param>
		/// <param name="reportValidationTable">The related validation table definition in the analysis definition file.</param>
		public ValidationTableGenerator(IGeneratorContext generatorContext, ValidationsTableReport reportValidationTable)
			: base(generatorContext, reportValidationTable, true)
		{
            _validationTable = reportValidationTable ?? throw new System.ArgumentNullException(nameof(reportValidationTable));
		}

		/// <summary>
		/// Generates the table private.
		/// </summary>
		/// <param name="zContainerNum">The plate number.</param>
		/// <returns>
        /// The <see cref="IEnumerable{T}" />.
		/// </returns>
		protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            // This must be set before the conditions are processed.
            ZContainerNum = zContainerNum;

            // Find the validation table to use
            var currentValidationTable = GeneratorContext.GetConfig().ValidationTables?.FirstOrDefault(c => string.Equals(c.Id, _validationTable.Id, StringComparison.Ordinal));

            // No validation criteria in config, nothing to create
            if (currentValidationTable == null)
            {
                // The empty table is returned when the config has no validation tables at all or
                // none with this report's Id.
                return GenerateEmptyPrivate(zContainerNum);
            }

            // Get the table properties for use in the table below
            var validationTable = new ValidationTableData
            {
                Id = GetReportItemId(zContainerNum),
                SheetName = _validationTable.SheetName.ApplyMacros(zContainerNum),
                IncludeDescription = !_validationTable.IncludeDescriptionSpecified || _validationTable.IncludeDescription,
                IncludeExpression = !_validationTable.IncludeExpressionSpecified || _validationTable.IncludeExpression,
                IncludeHeader = !_validationTable.IncludeHeaderSpecified || _validationTable.IncludeHeader,
                IncludeFailureDetails = _validationTable.IncludeFailureDetails,
                DescriptionColumnText = _validationTable.DescriptionText,
                ResultsColumnText = _validationTable.ResultsText,
                ResultColumnPosition = _validationTable.ResultsColumn,
                Title = _validationTable.Title.ApplyMacros(zContainerNum)
            };

            // Log the table settings
            LogValidationTableSettings(validationTable);

            // Evaluate each criteria in the table
            var index = -1;
            foreach (var currentCondition in currentValidationTable.Condition)
            {
                // Check for missing expression first as an unknown expression error could have been generated previously
                CheckExpression(currentValidationTable, currentCondition);

                // Process the condition
                index++;
                bool needView;
                var dataRow = ProcessValidationCondition(currentCondition, currentValidationTable.Id, index, zContainerNum, out needView);
                // A condition may produce no row, in which case it is left out of the table.
                if (dataRow != null)
                {
                    validationTable.Rows.Add(dataRow);
                }
            }

            // The result is always a single table; it may have no rows when every condition yields
            // a null row, which differs from the empty table returned when the config has no
            // matching validation table.
            return new ValidationTableData[] { validationTable };
        }

		/// <summary>
		/// Generates an empty table.
        /// </summary>
		/// <param name="zContainerNum">The plate number.</param>
		/// <returns>
		/// The <see cref="IEnumerable{ITableData}" />.
		/// </returns>
		protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            yield return TableData.CreateEmpty<ValidationTableData>(GetReportItemId(zContainerNum));
        }

        #region Configuation Validation

        /// <summary>
        /// Log the validation table settings
        /// </summary>
        /// <param name="validationTable">The validation table.</param>
        private void LogValidationTableSettings(ValidationTableData validationTable)
        {
            var summary = LogSummary("Validation Table Settings");
            foreach (var setting in GetSettingStrings(validationTable))
            {
                summary.Write(setting, CalculationLogLevel.Detailed);
            }
        }

        /// <summary>
        /// Gets the setting strings.
        /// </summary>
        /// <param name="validationTable">The validation table.</param>
        /// <returns>
        /// The <see cref="IEnumerable{String}" />.
        /// </returns>
        private IEnumerable<string> GetSettingStrings(ValidationTableData validationTable)
        {
            yield return $"Include Description: {validationTable.IncludeDescription}";
            yield return $"Include Expression: {validationTable.IncludeExpression}";
            yield return $"Include Header: {validationTable.IncludeHeader}";
            yield return $"Include Failure Details: {validationTable.IncludeFailureDetails}";
            yield return $"Description Column Text: {FormatSettingStringValue(validationTable.DescriptionColumnText)}";
            yield return $"Results Column Text: {FormatSettingStringValue(validationTable.ResultsColumnText)}";
            yield return $"Result Column Position: {validationTable.ResultColumnPosition}";
        }

        /// <summary>
        /// Checks the expression exists.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="condition">The condition.</param>
        /// <exception cref="CommonConfigurationException">
        /// Expression is not defined
        /// </exception>
        private void CheckExpression(ValidationTable table, ITableCondition condition)
        {
            if (string.IsNullOrEmpty(condition.Expression))
            {
                // The second argument false is passed through to the exception; the message names
                // the table Id and the condition description so the entry can be found in the
                // config.
                throw new CommonConfigurationException($"{table.Id} - {condition.Description} Expression is not defined. Please specify a {"Validation"} expression or remove the condition and try again.", false);
            }
        }
        #endregion
    }
}
