/*
 * Opens the first or only file of an import selection through protected file operations, either as
 * a plain preview or parsed into cells as a spreadsheet. All three dependencies are required at
 * construction. The two paths report failure differently. CreatePreview logs the error and returns
 * null, while CreateSpreadsheet lets CellsParseException pass unchanged and wraps any other
 * exception in InvalidOperationException. The ImportListParseSettings overload converts its
 * settings and passes them to the ImportParseSettings overload.
 */
using System;
using NormeRex.Data.Cells;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class PreviewBuilder
    {
        private readonly IProtectedFileOperations fileOperations;
        private readonly ILog log;
        private readonly ParseCellsConverter cellsConverter;

        public PreviewBuilder(
            IProtectedFileOperations fileOperations,
            ILog log,
            ParseCellsConverter cellsConverter)
        {
            // Null checks happen once here, so the members below can use the dependencies without
            // checking them.
            this.fileOperations = fileOperations != null
                ? fileOperations
                : throw new ArgumentNullException(nameof(fileOperations));
            this.log = log ??
                       throw new ArgumentNullException(nameof(log));
            this.cellsConverter = cellsConverter ??
                                  throw new ArgumentNullException(nameof(cellsConverter));
        }

        private IProtectedFileOperations FileOperations
        {
            get => fileOperations;
        }

        private ILog Log
        {
            get => log;
        }

        private ParseCellsConverter CellsConverter
        {
            get => cellsConverter;
        }

        public IImportFile CreatePreview(ImportSource selection)
        {
            try
            {
                // Any exception while opening the file is logged with the file name and turned
                // into null, so callers must handle a null preview.
                return new ProtectedImportFile(
                    selection.GetFirstOrSingle(),
                    this.FileOperations);
            }
            catch (Exception ex)
            {
                this.Log.Error(
                    "Failed to create a preview for "
                    + selection.GetFirstOrSingle() + ".",
                    ex);
                return null;
            }
        }

        public IImportFile CreateSpreadsheet(
            ImportSource selection,
            ImportListParseSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // SplitBy and SkipRows carry over; on this path SomeDelimitersAsOne is always false
            // rather than taken from the list settings.
            var importParseSettings = new ImportParseSettings
            {
                Delimiters = settings.SplitBy,
                SkipRows = settings.SkipRows,
                SomeDelimitersAsOne = false,
            };
            return this.CreateSpreadsheet(selection, importParseSettings);
        }

        public IImportFile CreateSpreadsheet(
            ImportSource selection,
            ImportParseSettings settings)
        {
            if (selection == null)
            {
                throw new ArgumentNullException(nameof(selection));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            try
            {
                return new ProtectedParseCellsFile(
                    selection.GetFirstOrSingle(),
                    this.FileOperations,
                    this.CellsConverter,
                    settings);
            }
            catch (CellsParseException)
            {
                // Rethrowing with throw; keeps the parse error and its stack trace, so callers can
                // tell bad content from other failures. Those other failures reach callers
                // wrapped, with the original as the inner exception.
                throw;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(
                    "Failed to convert the measurements file to a spreadsheet file.",
                    ex);
            }
        }
    }
}
