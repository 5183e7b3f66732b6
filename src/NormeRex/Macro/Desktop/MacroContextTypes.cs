using NormeRex.Macro.Desktop.Utility;

namespace NormeRex.Macro.Desktop
{
    /// <summary>
    /// Lists types of contexts used by the Macro system.
    /// </summary>
    /// <remarks>
    /// In order to allow for an efficient macro replacement we divide our macros into broad sets or contexts.
    /// Those sets include 'Application', which is all macros that you can use in any possible context, 
    /// 'ProtocolPackage' and 'ResultsPackage' which have to do with the open and saved setups, 'ProtocolName' which lists just one
    /// macro; 'ProtocolPackagePath' and 'ResultsPackagePath'; 'Metadata', which groups all macros that can be used to refer to metadata; and 'Mta', which is done 
    /// to allow macros and expressions  be also used in matrix unknown transform declarations.
    /// 
    /// The types listed here can also be used as a flags, so that when performing analysis passed is a bit field value, which allows to ask for different
    /// internal types at once. Predefined bundles are provided for the most common combinations, but you can also create your own fields
    /// by combining different types using the bitwise or ('or' or '|').
    /// </remarks>
    [System.Flags]
    public enum MacroContextTypes
    {
        /// <summary>
        /// Each value is its own bit, so contexts combine with '|'; None is the empty set.
        /// </summary>
        None = 0,
        Application = 1 << 0,
        ProtocolName = 1 << 1,
        ProtocolPackage = 1 << 2,
        ResultsPackage = 1 << 3,
        ProtocolPackagePath = 1 << 4,
        ResultsPackagePath = 1 << 5,
        Metadata = 1 << 6,
        ReportExtras = 1 << 7,
        ResultsFolder = 1 << 8,
        ReportsFolder = 1 << 9,
        Mta = 1 << 10,
        Evaluation = 1 << 11,
        ReportElements = 1 << 12,

        //Combinations
        Package = ProtocolName | ProtocolPackage | ResultsPackage | ProtocolPackagePath | ResultsPackagePath,
        AnalysisApplication = ProtocolName | Metadata | Application,
        /// <summary>
        /// Results and report exports share the analysis base and differ only by their target
        /// folder context.
        /// </summary>
        ResultsExport = AnalysisApplication | ResultsFolder,
        ReportExport = AnalysisApplication | ReportsFolder,
        ReportTemplate = AnalysisApplication | ReportExtras,
        // The quality-control contexts (KnownMacroContexts), named by their use: the QC folder's path macros;
        // the wider set for file names and observation text (folders, protocol and results, metadata, application)
        PathTypes = Application | ProtocolPackagePath | ResultsPackagePath,
        AllDirectories = ProtocolPackagePath | ResultsPackagePath | ResultsFolder | ReportsFolder,
        StyleContextOptions = ProtocolPackage | ResultsPackage,
        StyleVariables = Metadata,
        InheritedStyleVariables = ProtocolName,
        GlobalVariables = Application,
    }
}
