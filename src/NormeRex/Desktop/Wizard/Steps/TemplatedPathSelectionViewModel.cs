/*
 * Base for wizard steps that pick a path built from macros. Init records whether the step serves
 * an export and picks the folder macro context to match: the report path context for exports, the
 * results path context otherwise. File name macros always come from the file-name export context.
 * GetFolderMacros relies on Init having run, since the context is unset before then.
 */
using NormeRex.PlugIns;
using NormeRex.Macro.Desktop;
using NormeRex.Macro.Desktop.Utility;
using NormeRex.Macro;

namespace NormeRex.Desktop.Wizard.Steps
{
    public abstract class TemplatedPathSelectionViewModel : DataValidationViewModel
    {
        #region Constructors

        protected TemplatedPathSelectionViewModel(IDependencyContainer container)
            : base(container)
        {
            _macroSource = Container.Resolve<IRootMacroSource>();
        }

        #endregion Constructors

        #region Private Properties

        private IRootMacroSource MacroSource
        {
            get { return _macroSource; }
        }

        #endregion Private Properties

        #region Public Properties

        public bool IsOpenedAsExport { get; private set; }

        #endregion Public Properties

        #region Private Properties

        private MacroContext MacroContext { get; set; }

        #endregion Private Properties

        #region Private Methods

        protected void Init(bool isExport)
        {
            IsOpenedAsExport = isExport;

            // Chooses which macro set GetFolderMacros returns for the rest of the step's life.
            MacroContext = isExport
                ? KnownMacroContexts.ReportPathExport
                : KnownMacroContexts.ResultsPathExport;
        }

        protected IMacroBundle GetFolderMacros()
        {
            return MacroSource.GetMacros(MacroContext);
        }

        protected IMacroBundle GetFileNameMacros()
        {
            // Uses a fixed context regardless of export mode.
            return MacroSource.GetMacros(KnownMacroContexts.FileNameExport);
        }

        #endregion Private Methods

        #region Private Fields

        private readonly IRootMacroSource _macroSource;

        #endregion Private Fields
    }
}
