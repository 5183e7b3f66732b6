/*
 * Builds one text report item per Z container from the TextReport settings held since
 * construction. GeneratePrivate records the bold setting in the calculation log, then yields a
 * single TextData whose sheet name, text and title have macros expanded for that container number.
 * GenerateEmptyPrivate yields an empty TextData that carries only the same item id.
 */
using System;
using System.Collections.Generic;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Generators
{
    public class TextGenerator : ReportItemGeneratorBase
    {
        public TextGenerator(IGeneratorContext generatorContext, TextReport reportText) : base(generatorContext, reportText, false)
        {
            if (reportText == null) throw new ArgumentNullException("reportText");

            m_reportText = reportText;
        }

        #region 'IReportGenerator' methods

        /// <summary>
        /// Because this is an iterator, nothing here, logging included, runs until the caller
        /// enumerates the result.
        /// </summary>
        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            //current container index
            ZContainerNum = zContainerNum;

            LogSettings();

            var data = new TextData()

                {
                    Id = GetReportItemId(zContainerNum),
                    SheetName = ReportElementMacrosHelper.ApplyMacros(m_reportText.SheetName, zContainerNum),
                    Text = ReportElementMacrosHelper.ApplyMacros(m_reportText.Text, zContainerNum),
                    Title = ReportElementMacrosHelper.ApplyMacros(m_reportText.Title, zContainerNum),
                    IsBold = m_reportText.IsBold,
                    SheetTextHeight = m_reportText.SheetTextHeight
                };

            yield return data;
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
           // Uses the same id source as GeneratePrivate, so the empty item and the filled item
           // match per container.
           yield return TableData.CreateEmpty<TextData>(GetReportItemId(zContainerNum));
        }

        #endregion

        private void LogSettings()
        {
            // Opens a summary section, and each settings line is written under it at Detailed
            // level.
            ICalculationLoggerBase item = LogSummary("Text Settings");
            foreach (var s in GetLines())
            {
                item.Write(s, CalculationLogLevel.Detailed);
            }
        }

        private IEnumerable<string> GetLines()
        {
            yield return string.Format("Text is bold: {0}", m_reportText.IsBold);
        }

        readonly TextReport m_reportText;
    }
}
