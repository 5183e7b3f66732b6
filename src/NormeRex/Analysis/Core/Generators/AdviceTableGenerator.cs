/*
 * Builds the output for one advice table for a given z-container. The configuration table is found
 * by matching the report item's Id, and each of its conditions is evaluated through
 * ProcessValidationCondition. Conditions that pass or match become advice rows. Other results,
 * except "Fail", become error rows unless the table sets SuppressSyntaxErrors. No matching
 * configuration table yields nothing, and a condition without an expression or message aborts the
 * whole table. GenerateEmptyPrivate returns a placeholder table with one blank row per condition.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

using GeneratorContextExtensions = NormeRex.PlugIns.GeneratorContextExtensions;
using AdviceTable = NormeRex.Data.Xml.AdviceTable;

#endregion //Using Directives

namespace NormeRex.Analysis.Core.Generators
{
    /// <summary>
    /// Generates Advice Table specifications into data objects.
    /// </summary>
    public class AdviceTableGenerator : DataProcessingTableBase
    {
        /// <summary>
        /// Report-side definition: its Id selects the configuration table, and its SheetName is
        /// copied onto the generated table.
        /// </summary>
        private readonly AdviceTableReport _reportAdviceTable;

        #region Constructor(s)

        /// <summary>
        /// Creates a new instance of the AdviceTableGenerator.
        /// </summary>
        /// <param name="generatorContext">Generator context object.</param>
        /// <param name="reportAdviceTable">Advice table from the report definition.</param>
        /// <exception cref="ArgumentNullException">Thrown if the reportAdviceTable is null.</exception>
        public AdviceTableGenerator(IGeneratorContext generatorContext, AdviceTableReport reportAdviceTable)
            : base(generatorContext, reportAdviceTable, true)
        {
            if (reportAdviceTable == null) throw new ArgumentNullException("reportAdviceTable");
            _reportAdviceTable = reportAdviceTable;
        }

        #endregion

        #region Private Methods

        #region GeneratePrivate

        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            // Stored on the base-class property before any condition is evaluated.
            ZContainerNum = zContainerNum;

            var adviceTable = GetAdviceTable();
            if (adviceTable == null)
            {
                return Enumerable.Empty<ITableData>();
            }

            var validationTable = new AdviceTableData();
            validationTable.Id = GetReportItemId(zContainerNum);
            validationTable.SheetName = _reportAdviceTable.SheetName;

            // Starts at -1 and is incremented once per condition, so the first condition gets
            // index 0. Skipped conditions still advance it, so it always equals the position in
            // adviceTable.Condition.
            int index = -1;
            foreach (var condition in adviceTable.Condition)
            {
                // Checked before evaluation, so one malformed condition throws and discards every
                // row collected so far.
                ValidateAdviceConditionModel(adviceTable, condition);

                index ++;

                var validationRow = this.ProcessValidationCondition(condition, adviceTable.Id, index, zContainerNum, out bool isMatched);
                // A null result adds no row for this condition.
                if (validationRow != null)
                {
                    // With isMatched the result text itself becomes the message. A plain "Pass"
                    // uses the condition's configured Message instead.
                    if (validationRow.Result == "Pass" || isMatched)
                    {
                        validationTable.Items.Add(new AdviceTableData.AdviseTableRow
                        {
                            Message = isMatched ? validationRow.Result : condition.Message,
                            MessageType = condition.MessageType,
                            MessageMergeColumns = condition.MessageColumnsCountSpecified ? condition.MessageColumnsCount : null,
                            Link = condition.Link,
                            LinkDisplayText = condition.LinkDisplayText,
                            IconPosition = condition.IconPositionSpecified ? condition.IconPosition : null
                        });
                    }
                    else if(validationRow.Result != "Fail")
                    {
                        // Any result other than "Pass" or "Fail" is treated as an evaluation
                        // error. For Id "AT1", Description "Cond A" and result "bad token", the
                        // row reads "{AT1 - Cond A is invalid: bad token}". An unmatched "Fail"
                        // adds nothing.
                        if (!adviceTable.SuppressSyntaxErrors)
                        {
                            validationTable.Items.Add(new AdviceTableData.AdviseTableRow
                            {
                                Message = "{" + adviceTable.Id + " - " + condition.Description + " is invalid: " + validationRow.Result + "}",
                                MessageType = AdviceMessageType.Error
                            });
                        }
                    }
                }
            }

            // A single table is returned even when no row was added.
            return new[] { validationTable };
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            var adviceTable = GetAdviceTable();
            if (adviceTable == null)
            {
                yield break;
            }

            // Neither conditions nor SheetName are read here, and ZContainerNum is not set.
            // Because of yield, none of this runs until the result is enumerated.
            var validationTable = TableData.CreateEmpty<AdviceTableData>(GetReportItemId(zContainerNum));
            // One default row per configured condition, so the placeholder has as many rows as a
            // full evaluation could produce.
            validationTable.Items = new List<AdviceTableData.AdviseTableRow>(
                adviceTable.Condition.Select(ac => new AdviceTableData.AdviseTableRow()));
            yield return validationTable;
        }
        #endregion

        #region Miscellaneous Methods

        /// <summary>
        /// Get advice table from GeneratorContext by source Id.
        /// </summary>
        private AdviceTable GetAdviceTable()
        {
            // A missing AdviceTables collection and an unmatched Id both give null. With duplicate
            // Ids, the first one wins.
            return GeneratorContext.GetConfig().AdviceTables?
                .FirstOrDefault(at => at.Id == _reportAdviceTable.Id);
        }

        /// <summary>
        /// Validate expression and message of table condition model in advice table.
        /// </summary>
        private void ValidateAdviceConditionModel(AdviceTable adviceTable, AdviceTableCondition condition)
        {
            // Null and empty strings are both rejected.
            if (string.IsNullOrEmpty(condition.Expression))
            {
                throw new CommonConfigurationException(string.Format(
                    "{0} - {1} Expression is not defined. Please specify a {2} expression or remove the condition and try again.",
                    adviceTable.Id, condition.Description, "Advice"), false);
            }

            if (string.IsNullOrEmpty(condition.Message))
            {
                throw new CommonConfigurationException(string.Format(
                    "{0} - {1} Message is not defined. Please specify an Advice Message for this case or remove the condition and try again.",
                    adviceTable.Id, condition.Description), false);
            }
        }

        #endregion

        #endregion
    }
}
