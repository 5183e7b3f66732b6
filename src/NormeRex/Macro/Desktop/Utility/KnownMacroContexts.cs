/*
 * Provides ready-made macro contexts, each pairing a set of context flags with a key style. Every
 * property returns a new MacroContext on each access.
 */
namespace NormeRex.Macro.Desktop.Utility
{
    public static class KnownMacroContexts
    {
        /// <summary>
        /// MTA uses the same seven flags as AnalysisApplicationRequiredContext but with a broader
        /// key style.
        /// </summary>
        public static MacroContext MTA { get { return new MacroContext(MacroContextTypes.Application | MacroContextTypes.ProtocolName | MacroContextTypes.ProtocolPackage | MacroContextTypes.ResultsPackage | MacroContextTypes.ProtocolPackagePath | MacroContextTypes.ResultsPackagePath | MacroContextTypes.Metadata, KnownMacroStyles.CurlyOrCurlyAndEscapedTriOrTriEscaped); } }
        public static MacroContext TextReport { get { return new MacroContext(AnalysisApplicationRequiredContext, KnownMacroStyles.TriBrackets); } }
        public static MacroContext ReportExtras { get { return new MacroContext(MacroContextTypes.ReportTemplate, KnownMacroStyles.TriBrackets); } }
        public static MacroContext Reporting { get { return new MacroContext(ReportingContext, KnownMacroStyles.CurlyOrCurlyAndTri); } }
        public static MacroContext ReportPathExport { get { return new MacroContext(MacroContextTypes.ReportExport, KnownMacroStyles.TriBrackets); } }
        public static MacroContext ResultsPathExport { get { return new MacroContext(MacroContextTypes.ResultsExport, KnownMacroStyles.TriBrackets); } }
        /// <summary>
        /// AnalysisApplication covers only ProtocolName, Metadata and Application, so file names
        /// get fewer macros than text reports.
        /// </summary>
        public static MacroContext FileNameExport { get { return new MacroContext(MacroContextTypes.AnalysisApplication, KnownMacroStyles.TriBrackets); } }

        private static MacroContextTypes AnalysisApplicationRequiredContext => MacroContextTypes.Application | MacroContextTypes.ProtocolName | MacroContextTypes.ProtocolPackage | MacroContextTypes.ResultsPackage | MacroContextTypes.ProtocolPackagePath | MacroContextTypes.ResultsPackagePath | MacroContextTypes.Metadata;

        /// <summary>
        /// Reporting adds the Mta, Evaluation and ReportElements flags to the analysis set, giving
        /// ten flags in all.
        /// </summary>
        private static MacroContextTypes ReportingContext => AnalysisApplicationRequiredContext | MacroContextTypes.Mta | MacroContextTypes.Evaluation | MacroContextTypes.ReportElements;
    }
}
