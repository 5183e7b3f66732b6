/*
 * Turns the measurement metadata held by the generator context into a report table, with one row
 * per entry: the entry's long name as the description and its value as the result. GeneratePrivate
 * either produces one EvaluationTableData whose sheet name and title have macros applied for the
 * container number, or, when there is no metadata, hands off to GenerateEmptyPrivate for a
 * placeholder table.
 */
using System;
using System.Collections.Generic;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Generators
{
    public class MeasurementsMetaDataTableGenerator : ReportItemGeneratorBase
    {
        private readonly MeasurementMetaDataReport _reportMeasurementMetaData;

        public MeasurementsMetaDataTableGenerator(IGeneratorContext generatorContext, MeasurementMetaDataReport reportMeasurementMetaData)
            : base(generatorContext, reportMeasurementMetaData, false)
        {
            if (reportMeasurementMetaData == null)
                throw new ArgumentNullException("reportMeasurementMetaData");
            _reportMeasurementMetaData = reportMeasurementMetaData;
        }

        #region GenerateProperties
        /// <summary>
        /// This is an iterator, so nothing runs, not even setting ZContainerNum, until the caller
        /// enumerates the result.
        /// </summary>
        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            ZContainerNum = zContainerNum;

            // A null metadata array and a zero-length one both lead to the logged empty path.
            if (GeneratorContext.GetMetaData() == null || GeneratorContext.GetMetaData().Length == 0)
            {
                LogSummary("Metadata is empty, report element will not be generated");
                foreach (var item in GenerateEmptyPrivate(zContainerNum))
                {
                    yield return item;
                }
                yield break;
            }
            #region init data table
            // The header and expression are hidden and the description is shown, so each row
            // renders as a name/value pair.
            var dt = new EvaluationTableData()
            {
                Id = GetReportItemId(zContainerNum),
                SheetName = ReportElementMacrosHelper.ApplyMacros(_reportMeasurementMetaData.SheetName, zContainerNum),
                IncludeHeader = false,
                IncludeDescription = true,
                IncludeExpression = false,
                Title = ReportElementMacrosHelper.ApplyMacros(_reportMeasurementMetaData.Title, zContainerNum)
            };
            #endregion

            foreach (var metaData in GeneratorContext.GetMetaData())
            {
                dt.Rows.Add(new EvaluationTableData.Row()
                {
                    Description = metaData.LongName,
                    Result = metaData.Value
                });
            }
            //finish
            yield return dt;
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            // The placeholder uses the same item id as a filled table, so it takes the same slot
            // in the report.
            yield return TableData.CreateEmpty<EvaluationTableData>(GetReportItemId(zContainerNum));
        }
        #endregion
    }
}
