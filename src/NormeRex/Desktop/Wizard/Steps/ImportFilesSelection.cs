namespace NormeRex.Desktop.Wizard.Steps
{
    using System.Collections.Generic;
    using System.Linq;

    using NormeRex.ImportMethods;

    /// <summary>
    /// Represents a set of selected file(s) for the application
    /// to process as part of a data import operation.
    /// </summary>
    public sealed class ImportFilesSelection
    {
        private readonly bool isMultipleFileSelection;
        private readonly string singleFilePath;
        private readonly List<string> multipleFilePaths;
        /// <summary>
        /// Starts as an empty string rather than null and can be reassigned at any time, so the
        /// report path is the only mutable state in the selection.
        /// </summary>
        private string temporarySheetReportFilePath = "";

        internal ImportFilesSelection(
            bool pIsMultipleFileSelection,
            string pSingleFilePath,
            IEnumerable<string> pMultipleFilePaths)
        {
            this.isMultipleFileSelection = pIsMultipleFileSelection;
            this.singleFilePath = pSingleFilePath;
            // The paths are copied into a new list, so later changes to the caller's sequence
            // don't reach this selection. A null sequence throws here.
            this.multipleFilePaths = new List<string>(pMultipleFilePaths);
        }

        /// <summary>
        /// Gets a value indicating whether a collection of files
        /// has been selected by the user. If false, the user has
        /// selected a single file.
        /// </summary>
        public bool IsMultipleFileSelection
        {
            get
            {
                return this.isMultipleFileSelection;
            }
        }

        /// <summary>
        /// Gets the path to the selected file if the user has
        /// selected a single file, otherwise null.
        /// </summary>
        public string SingleFilePath
        {
            get
            {
                return this.singleFilePath;
            }
        }

        /// <summary>
        /// Gets the collection of paths to the selected files if
        /// the user has selected multiple files, otherwise
        /// an empty enumeration.
        /// </summary>
        public IEnumerable<string> MultipleFilePaths
        {
            get
            {
                return this.multipleFilePaths;
            }
        }

        public string TemporarySheetReportFilePath
        {
            get
            {
                return this.temporarySheetReportFilePath;
            }

            set
            {
                this.temporarySheetReportFilePath = value;
            }
        }

        /// <summary>
        /// Returns the first import path if multiple paths have been selected,
        /// otherwise returns the only path.
        /// </summary>
        public string GetFirstOrSingle()
        {
            // With an empty multiple selection this returns null instead of throwing.
            return this.IsMultipleFileSelection
                ? this.MultipleFilePaths.FirstOrDefault()
                : this.SingleFilePath;
        }

        public IEnumerable<string> EnumerateFiles()
        {
            if (this.IsMultipleFileSelection)
            {
                // Hands out the internal list itself, so a caller that casts it back to a list can
                // change the selection.
                return this.multipleFilePaths;
            }
            else
            {
                // Wraps the single path so callers can loop over either kind of selection the same
                // way. A null single path gives a one-element sequence holding null, not an empty
                // one.
                return new[] { this.SingleFilePath };
            }
        }

        /// <summary>
        /// Picks the ImportSource constructor by selection kind, so the unused path field is never
        /// passed on.
        /// </summary>
        public ImportSource GetImportSource()
        {
            if (this.IsMultipleFileSelection)
            {
                return new ImportSource(this.multipleFilePaths);
            }
            else
            {
                return new ImportSource(this.SingleFilePath);
            }
        }
    }
}
