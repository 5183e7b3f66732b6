/*
 * Collects the user's choices for parsing a delimited text file before import and turns them into
 * an ImportParseSettings. Init reads the whole preview file into Content and rebuilds the
 * delimiter choices, with defaults that depend on the file extension. Every delimiter option
 * reports changes through RaiseContentUpdated to the action passed to Init. Validate requires at
 * least one selected delimiter. Init must run before GetSettings, because OtherDelimiters is only
 * created in Init and GetSelectedDelimiters reads it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
namespace NormeRex.Desktop.Wizard.Steps
{
    public class ExcelTextImportConfigurationViewModel : DataValidationViewModel
    {
        public ExcelTextImportConfigurationViewModel(IDependencyContainer container)
            : base(container)
        {
            decimalSeparatorSymbols = CreateDecimalSeparatorsSymbols();
            // The first entry wraps the current culture's separator, so that is the initial
            // choice. The stored sequence is a lazy iterator, so each enumeration runs
            // CreateDecimalSeparatorsSymbols again and reads the culture at that time.
            SelectedDecimalSeparatorSymbol = DecimalSeparatorSymbols.First().Value;
        }

        /// <summary>
        /// Before Init, Delimiters is empty and OtherDelimiters is null, so this yields false
        /// rather than throwing.
        /// </summary>
        bool IsAnyDelimitersSelected => Delimiters.Any(d => d.IsSelected) || OtherDelimiters?.IsSelected == true;

        public bool IsInMultipleFilesMode { get; private set; }
        public IEnumerable<DecimalSeparatorSymbol> DecimalSeparatorSymbols => decimalSeparatorSymbols;
        public string SelectedDecimalSeparatorSymbol { get; set; }
        public IEnumerable<DelimiterViewModel> Delimiters => delimiters;
        public DelimiterViewModel OtherDelimiters { get; private set; }
        public bool DelimitersAsOne
        {
            get { return delimitersAsOne; }
            set { Set(ref delimitersAsOne, value); }
        }
        public string StartImportAfterText
        {
            get { return startImportAfterText; }
            set { Set(ref startImportAfterText, value); }
        }
        public bool IsRowsSkipEnabled
        {
            get { return isRowsSkipEnabled; }
            set { Set(ref isRowsSkipEnabled, value); }
        }

        public int RowsToSkip { get; set; }

        public bool IsAdvancedSettings
        {
            get { return isAdvancedSettings; }
            set { Set(ref isAdvancedSettings, value); }
        }
        public string Content
        {
            get { return content; }
            private set { Set(ref content, value); }
        }

        IEnumerable<DecimalSeparatorSymbol> CreateDecimalSeparatorsSymbols()
        {
            var decimalSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            yield return new DecimalSeparatorSymbol("Current system setting (" + decimalSep + ")", decimalSep);
            yield return new DecimalSeparatorSymbol("Period (.)", ".");
            yield return new DecimalSeparatorSymbol("Comma (,)", ",");
        }

        public ImportParseSettings GetSettings()
        {
            var importParseSettings = new ImportParseSettings
            {
                Delimiters = GetSelectedDelimiters(), IgnoredText = Data.StringHelpers.EscapeDataString(StartImportAfterText),
                SomeDelimitersAsOne = DelimitersAsOne, DecimalSeparatorSymbol = SelectedDecimalSeparatorSymbol
            };
            // A row count is passed only when skipping is enabled and the count is positive. For
            // example, enabled with -3 gives 0, and disabled with 5 also gives 0.
            importParseSettings.SkipRows = IsRowsSkipEnabled ? (RowsToSkip > 0 ? RowsToSkip : 0) : 0;
            return importParseSettings;
        }

        public void Init(ImportWizardContextBase context, Action onUpdated)
        {
            IsInMultipleFilesMode = !context.FileSelection.IsSingle;
            // With no preview file the path is empty, so Path.GetExtension returns an empty
            // extension and the non-CSV defaults apply.
            var fp = context.PreviewFile?.Path ?? "";
            // Content holds the full file text, or an empty string when the file is missing.
            Content = GetFilePreviewData(context.PreviewFile);
            InitDelimiters(fp);
            updateAction = onUpdated;
        }

        string GetFilePreviewData(IImportFile importFile)
        {
            if (importFile == null || !importFile.Exists)
                return "";
            // Disposing the reader also closes the stream returned by OpenRead.
            using (
                var s = new StreamReader(importFile.OpenRead()))
                return s.ReadToEnd();
        }

        void InitDelimiters(string path)
        {
            var ext = Path.GetExtension(path);
            // The list is cleared so that calling Init again replaces the options instead of
            // appending duplicates.
            delimiters.Clear();
            delimiters.AddRange(CalcDelimiters(ext));
            // The free-form delimiter starts unselected with an empty value.
            OtherDelimiters = new DelimiterViewModel("Other:", "", false, RaiseContentUpdated);
        }

        IEnumerable<DelimiterViewModel> CalcDelimiters(string extension)
        {
            // The match ignores case, so ".CSV" also counts.
            bool isCsv = String.Equals(extension, ".csv", StringComparison.OrdinalIgnoreCase);

            // For "data.csv" only Comma starts selected; for "data.txt" Tab and Space do.
            yield return new DelimiterViewModel("Tab", "\t", !isCsv, RaiseContentUpdated);
            yield return new DelimiterViewModel("Semicolon", ";", false, RaiseContentUpdated);
            yield return new DelimiterViewModel("Comma", ",", isCsv, RaiseContentUpdated);
            yield return new DelimiterViewModel("Space", " ", !isCsv, RaiseContentUpdated);
        }

        void RaiseContentUpdated()
        {
            updateAction?.Invoke();
        }

        string GetSelectedDelimiters()
        {
            // Values are joined in list order. For example, Tab and Comma plus Other "|" give
            // "\t,|" before escaping, and repeated characters are kept.
            var deliStr = string.Concat(Delimiters.Where(d => d.IsSelected).Select(d => d.Value));
            // if other
            if (OtherDelimiters.IsSelected)
                deliStr += (OtherDelimiters.Value);
            return StringHelpers.EscapeDataString(deliStr);
        }

        public bool Validate()
        {
            // Only delimiters are checked; the skip count and ignored text are normalised or
            // passed through in GetSettings.
            return IsAnyDelimitersSelected;
        }

        /// <summary>
        /// Pairs a label for display with the separator string that is stored in
        /// SelectedDecimalSeparatorSymbol.
        /// </summary>
        public class DecimalSeparatorSymbol
        {
            readonly string displayName;
            readonly string value;

            public DecimalSeparatorSymbol(string displayName, string value)
            {
                this.displayName = displayName;
                this.value = value;
            }

            public string DisplayName => displayName;
            public string Value => value;
        }

        #region fields

        readonly List<DelimiterViewModel> delimiters = new List<DelimiterViewModel>();
        Action updateAction;
        /// <summary>
        /// Runs of adjacent delimiters are treated as one by default.
        /// </summary>
        bool delimitersAsOne = true;
        readonly IEnumerable<DecimalSeparatorSymbol> decimalSeparatorSymbols;
        string startImportAfterText;
        bool isRowsSkipEnabled;
        bool isAdvancedSettings;
        string content;

        #endregion
    }
}
