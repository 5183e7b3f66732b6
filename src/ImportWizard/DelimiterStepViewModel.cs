/*
 * Holds the wizard step where the user picks the column delimiters and how many header rows to
 * skip for an analysis import. Each delimiter option calls back into the step when it changes, so
 * the Next button is re-evaluated. Moving next writes the choices into the shared context's parse
 * settings. With multi-column import it then goes to a preview step; otherwise it goes straight to
 * a progress step that produces the import result.
 */
using NormeRex.Data;
using NormeRex.Desktop.Wizard.Steps;

using System.Collections.Generic;
using System.Linq;

namespace ImportWizard
{
    using NormeRex.Desktop.Dialogs;
    using NormeRex.PlugIns;

    internal class DelimiterStepViewModel : AnalysisImportStepBase
    {
        /// <summary>
        /// Only this property raises a change notification; the header-row settings below are plain
        /// fields.
        /// </summary>
        private bool enableMultiColumnImport;

        /// <summary>
        /// Applied only when IsIgnoreHeaderRowsEnabled is true; otherwise zero rows are skipped.
        /// </summary>
        private int ignoredHeaderRows;
        private bool isIgnoreHeaderRowsEnabled;

        private IEnumerable<DelimiterViewModel> delimiters;
        private DelimiterViewModel otherDelimiters;

        public DelimiterStepViewModel(IDependencyContainer container)
            :base(container)
        {
            IsBackButtonAvailable   = true;
            IsNextButtonAvailable   = true;
            IsCancelButtonAvailable = false;
            IsFinishButtonAvailable = false;

            InitDelimiters();
        }

        public bool EnableMultiColumnImport
        {
            get { return enableMultiColumnImport; }
            set { Set(ref enableMultiColumnImport, value, "EnableMultiColumnImport"); }
        }

        public int IgnoredHeaderRowsCount
        {
            get { return ignoredHeaderRows; }
            set { ignoredHeaderRows = value; }
        }

        public bool IsIgnoreHeaderRowsEnabled
        {
            get { return isIgnoreHeaderRowsEnabled; }
            set { isIgnoreHeaderRowsEnabled = value; }
        }

        public IEnumerable<DelimiterViewModel> Delimiters
        {
            get { return delimiters; }
            private set { delimiters = value; }
        }

        public DelimiterViewModel OtherDelimiters
        {
            get { return otherDelimiters; }
            private set { otherDelimiters = value; }
        }

        private void InitDelimiters()
        {
            // Comma is the only option selected by default, so Next starts enabled.
            Delimiters = new List<DelimiterViewModel>
            {
                new DelimiterViewModel("Tab",       "\t", false, InvokeCanMoveNext),
                new DelimiterViewModel("Semicolon", ";",  false, InvokeCanMoveNext),
                new DelimiterViewModel("Comma",     ",",  true,  InvokeCanMoveNext),
                new DelimiterViewModel("Space",     " ",  false, InvokeCanMoveNext)
            };

            // The free-text option starts with an empty value, so selecting it alone adds no
            // characters to the delimiter string.
            OtherDelimiters = new DelimiterViewModel("Other:", "", false, InvokeCanMoveNext);
        }

        private void InvokeCanMoveNext()
        {
            UpdateCanMoveNext();
        }

        private string GetDelimiterValue()
        {
            // Selected values are joined in list order and the Other value is appended last; for
            // example, Tab, Comma and Other "|" give "\t,|" before escaping.
            var str = string.Concat(Delimiters.Where(d => d.IsSelected).Select(d => d.Value));
            if (OtherDelimiters.IsSelected)
            {
                str += OtherDelimiters.Value;
            }
            return StringHelpers.EscapeDataString(str);
        }

        protected override void OnMoveBack()
        {
            base.OnMoveBack();
            // Runs after the base back step and replaces the context's parse settings with the
            // holder's value.
            Context.ListParseSettings = ImportListParseSettingsHolder.Value;
        }

        protected override bool CanMoveNext()
        {
            // Next is enabled only when the escaped delimiter string is non-empty.
            return !string.IsNullOrEmpty(GetDelimiterValue());
        }

        protected override void DoMoveNext()
        {
            // Creates settings on first use so the two assignments below have a target.
            if (Context.ListParseSettings == null)
            {
                Context.ListParseSettings = new NormeRex.Data.Xml.ImportListParseSettings();
            }
            Context.ListParseSettings.SkipRows = IsIgnoreHeaderRowsEnabled ? IgnoredHeaderRowsCount : 0;
            Context.ListParseSettings.SplitBy = GetDelimiterValue();
            RaiseNavigatingTo(MoveNextStep());
        }

        private IWizardStep MoveNextStep()
        {
            if (!EnableMultiColumnImport)
            {
                // The progress step runs CreateImportResultStep as its operation.
                return StepFactory.CreateProgress(new WizardOperationProcessor(CreateImportResultStep));
            }
            else
            {
                return StepFactory.Create<ImportPreviewStep>();
            }
        }
    }
}
