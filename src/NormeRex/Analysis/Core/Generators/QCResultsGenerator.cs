using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data.Report;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.Generators
{
    /// <summary>
    /// Generates a QC results report.
    /// </summary>
    public class QCResultsGenerator : ReportItemGeneratorBase
    {

        #region Private Fields
        private readonly Data.Xml.QCResultsReport _reportQCResults;
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="QCResultsGenerator"/> class.
        /// </summary>
        /// <param name="generatorContext">The <see cref="IGeneratorContext"/> instance.</param>
        /// <param name="reportQCResults">The <see cref="IReportItem"/> instance.</param>
        public QCResultsGenerator(IGeneratorContext generatorContext, Data.Xml.QCResultsReport reportQCResults)
            : base(generatorContext, reportQCResults, false)
        {
            // Only the argument is checked here; the base constructor receives it before this
            // check runs.
            _reportQCResults = reportQCResults ?? throw new ArgumentNullException("reportQCResults");
        }
        #endregion


        #region Protected Override Methods
        /// <summary>
        /// Generates a report table.
        /// </summary>
        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            // Records the container being generated before any macros are applied for it.
            ZContainerNum = zContainerNum;

            // Only the identity, sheet and title are set here; the section carries no result rows
            // of its own.
            yield return new QCResultsData
            {
                Id = GetReportItemId(zContainerNum),
                SheetName = _reportQCResults.SheetName.ApplyMacros(zContainerNum),
                Title = (!string.IsNullOrEmpty(_reportQCResults.Title) ? _reportQCResults.Title : "Quality Control").ApplyMacros(zContainerNum)
            };
        }


        /// <summary>
        /// Generates an empty report table.
        /// </summary>
        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            // Yields an empty item of the same type under the same id, so an empty output still
            // takes this item's place.
            yield return TableData.CreateEmpty<QCResultsData>(GetReportItemId(zContainerNum));
        }
        #endregion
    }
}
