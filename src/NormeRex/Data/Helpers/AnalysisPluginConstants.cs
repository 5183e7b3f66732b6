using System;
using System.Xml.Serialization;
using NormeRex.Data.Xml;
using static System.FormattableString;

namespace NormeRex.Data.Helpers
{
    /// <summary>
    /// A list of keys used to save data to the assay run dictionary and the name of the folder, where the analysis plugin has stored it.
    /// </summary>
    public static class AnalysisPluginConstants
    {
        /// <summary>
        /// The dictionary key for the full path to the protocol electronic signatures file.
        /// </summary>
        public const string ProtocolElectronicSignaturesFilePath_Key = "ProtocolElectronicSignaturesFilePath";

        /// <summary>
        /// The dictionary key for the full path to the result electronic signatures file.
        /// </summary>
        public const string ResultElectronicSignaturesFilePath_Key = "ResultElectronicSignaturesFilePath";

        /// <summary>
        /// The dictionary key for the list of electronic signatures definitions (XElements).
        /// </summary>
        public const string ElectronicSignaturesDefinitions_Key = "ElectronicSignaturesDefinitions";

        /// <summary>
        /// The dictionary key for the list of enhanced security full names (users with accounts).
        /// </summary>
        public const string EnhancedSecurityUsersFullNames_Key = "EnhancedSecurityUsersFullNames";

        /// <summary>
        /// The dictionary key for the electronic signatures disable reason.
        /// </summary>
        public const string ElectronicSignaturesDisableReason_Key = "ElectronicSignaturesDisableReason";

        /// <summary>
        /// The dictionary key for the enhanced security disabled flag.
        /// </summary>
        public const string EnhancedSecurityDisabled_Key = "EnhancedSecurityDisabled";

        /// <summary>
        /// The dictionary key for the electronic signatures disabled flag.
        /// </summary>
        public const string ElectronicSignaturesDisabled_Key = "ElectronicSignaturesDisabled";

        /// <summary>
        /// The dictionary key for the name of the content folder.
        /// </summary>
        public const string ContentFolder_Key = "ContentFolder";
    }
}
