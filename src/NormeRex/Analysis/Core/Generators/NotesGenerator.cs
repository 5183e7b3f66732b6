/*
 * Builds the notes report item for one container number by reading the report notes from the
 * generator context and wrapping them in a single NoteData with a sheet name, title and text
 * height. The Exclude If Empty setting counts as true when it is not specified. When it is on and
 * the notes are blank, only an empty NoteData placeholder is yielded. The effective settings are
 * written to the summary log before anything is yielded.
 */
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data.Report;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.Generators
{
    public class NotesGenerator : ReportItemGeneratorBase
    {
        #region Constants
        /// <summary>
        /// Fallback title used when the item's Title is null or empty; macros are still applied to
        /// it.
        /// </summary>
        private const string DefaultTitle = "Notes";
        #endregion

        #region Member Variables
        private readonly NotesReport _reportNotesItem;
        #endregion

        #region Constructor
        public NotesGenerator(IGeneratorContext generatorContext, NotesReport reportNotesItem)
            : base(generatorContext, reportNotesItem, false)
        {
            if (reportNotesItem == null)
                throw new ArgumentNullException("reportNotesItem");

            _reportNotesItem = reportNotesItem;
        }
        #endregion


        #region Private Generation Implementation
        /// <summary>
        /// Because this is an iterator, nothing here runs until the result is enumerated, including
        /// the ZContainerNum assignment and the settings log.
        /// </summary>
        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            // Set the report item's sheet ZContainerNum variable
            ZContainerNum = zContainerNum;

            // Get the exclude if empty settings
            bool excludeIfEmpty = _reportNotesItem.ExcludeIfEmptySpecified
                ? _reportNotesItem.ExcludeIfEmpty
                : true;

            // Log what the Notes Report Item settings used
            LogReportItemSettings(excludeIfEmpty);

            // If the Exclude If Empty setting is true and there are no notes, yield an empty NoteData and break
            if (excludeIfEmpty)
            {
                string notesText = GeneratorContext.GetReportNotes();

                // Whitespace counts as empty, so notes of only spaces or line breaks produce the
                // placeholder.
                bool notesIsEmpty = string.IsNullOrWhiteSpace(notesText);

                if (notesIsEmpty)
                {
                    #region Return Empty Report Item Only
                    foreach (ITableData tableData in GenerateEmptyPrivate(zContainerNum))
                        yield return tableData;
                    #endregion

                    yield break;
                }
            }

            #region Return Single NoteData
            // With Exclude If Empty off, this runs even for blank notes, yielding a NoteData whose
            // Text may be empty; the notes are fetched again here because notesText only exists
            // inside the branch above.
            yield return new NoteData()
            {
                Id = GetReportItemId(zContainerNum),

                SheetName = _reportNotesItem.SheetName.ApplyMacros(zContainerNum),

                Text = GeneratorContext.GetReportNotes(),

                Title = (string.IsNullOrEmpty(_reportNotesItem.Title)
                    ? DefaultTitle
                    : _reportNotesItem.Title).ApplyMacros(zContainerNum),

                SheetTextHeight = _reportNotesItem.SheetTextHeight
            };
            #endregion
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            #region Return Empty Report Item Only
            // The placeholder keeps the same Id as a full item, so it holds the item's slot for
            // this container number.
            yield return TableData.CreateEmpty<NoteData>(GetReportItemId(zContainerNum));
            #endregion
        }
        #endregion


        #region Private Log Report Item Settings
        private void LogReportItemSettings(bool excludeIfEmpty)
        {
            #region Log Notes Settings
            // The logged value is the effective one, so an unspecified setting is recorded as
            // True.
            ICalculationLoggerBase sumLogger = LogSummary("Notes Settings");

            foreach (string settingLine in GetReportItemSettingText(excludeIfEmpty))
                sumLogger.Write(settingLine);
            #endregion
        }
        #endregion

        #region Private Text Extractors
        private IEnumerable<string> GetReportItemSettingText(bool excludeIfEmpty)
        {
            #region Label String
            yield return string.Format("Exclude If Empty: {0}", excludeIfEmpty);
            #endregion
        }
        #endregion
    }
}
