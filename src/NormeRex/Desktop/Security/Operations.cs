/*
 * Defines the fixed set of permission operations the desktop security code refers to, each an
 * immutable pair of a definition group name and an operation name. Operation only stores the two
 * strings and exposes them through Def and Op. Operations holds one static readonly instance per
 * operation, created when the class is first used. The Operation constructor is internal, so code
 * in other assemblies can read these instances but cannot build new ones.
 */
namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// Operation does not override Equals or GetHashCode, so two Operation objects compare by
    /// reference. A check against Operations.Delete matches only that shared instance; to match an
    /// operation created elsewhere in this assembly, compare Def and Op instead.
    /// </summary>
    public class Operation
    {
        private readonly string _definition;
        private readonly string _operation;

        /// <summary>
        /// Stores both arguments as given, with no null, empty or format check, and neither value
        /// can change after construction.
        /// </summary>
        internal Operation(string definition, string operation)
        {
            _definition = definition;
            _operation = operation;
        }

        /// <summary>
        /// Def returns the first constructor argument, the group name, and Op returns the second.
        /// For example, NewProtocol gives Def "General" and Op "NewProtocol".
        /// </summary>
        public string Def { get { return _definition; } }
        public string Op { get { return _operation; } }
    }

    /// <summary>
    /// The field names and the Op strings are written out separately. Renaming a field leaves the
    /// string it carries unchanged, while editing a string changes the value seen by every user of
    /// that field.
    /// </summary>
    public static class Operations
    {
        /// <summary>
        /// The General group runs from here to ManageSampleTypes. All of its entries share the Def
        /// "General" and differ only by Op.
        /// </summary>
        public static readonly Operation NewProtocol = new Operation("General", "NewProtocol");
        public static readonly Operation LaunchProtocol = new Operation("General", "LaunchProtocol");
        public static readonly Operation OpenResults = new Operation("General", "OpenResults");
        public static readonly Operation OpenFromOtherLocation = new Operation("General", "OpenFromOtherLocation");
        public static readonly Operation DownloadProtocol = new Operation("General", "DownloadProtocol");
        public static readonly Operation CreateLayout = new Operation("General", "CreateLayout");
        public static readonly Operation EditLayout = new Operation("General", "EditLayout");
        public static readonly Operation SelectSampleTypes = new Operation("General", "SelectSampleTypes");
        public static readonly Operation ManageSampleTypes = new Operation("General", "ManageSampleTypes");
        /// <summary>
        /// Despite its plain name, Edit belongs to the ParentDirectoryDataFiles group and not to
        /// Analysis, where the other Edit operations sit. As a result, Operations.Edit and
        /// Operations.EditMeasurements differ in Def as well as in Op.
        /// </summary>
        public static readonly Operation Edit = new Operation("ParentDirectoryDataFiles", "Edit");
        /// <summary>
        /// Delete and Duplicate are the only entries in the FileOps group.
        /// </summary>
        public static readonly Operation Delete = new Operation("FileOps", "Delete");
        public static readonly Operation Duplicate = new Operation("FileOps", "Duplicate");
        /// <summary>
        /// The Analysis group runs from here to FlagSample. It includes the save operations, so
        /// SaveResults and SaveResultsAs share a Def and differ only by Op.
        /// </summary>
        public static readonly Operation EditMeasurements = new Operation("Analysis", "EditMeasurements");
        public static readonly Operation EditContainerIDs = new Operation("Analysis", "EditContainerIDs");
        public static readonly Operation EditFieldData = new Operation("Analysis", "EditFieldData");
        public static readonly Operation EditOverview = new Operation("Analysis", "EditOverview");
        public static readonly Operation EditReferences = new Operation("Analysis", "EditReferences");
        public static readonly Operation EditWithQuickProtocolEditor = new Operation("Analysis", "EditWithQuickProtocolEditor");
        public static readonly Operation Calculate = new Operation("Analysis", "Calculate");
        public static readonly Operation Purge = new Operation("Analysis", "Purge");
        public static readonly Operation RollBack = new Operation("Analysis", "RollBack");
        public static readonly Operation ManageTemplates = new Operation("Analysis", "ManageTemplates");
        public static readonly Operation EditHeaderFooter = new Operation("Analysis", "EditHeaderFooter");
        public static readonly Operation EditNotes = new Operation("Analysis", "EditNotes");
        public static readonly Operation SaveResults = new Operation("Analysis", "SaveResults");
        public static readonly Operation SaveProtocol = new Operation("Analysis", "SaveProtocol");
        public static readonly Operation SaveResultsAs = new Operation("Analysis", "SaveResultsAs");
        public static readonly Operation SaveProtocolAs = new Operation("Analysis", "SaveProtocolAs");
        public static readonly Operation EditResultsNaming = new Operation("Analysis", "EditResultsNaming");
        public static readonly Operation AddRemoveTransforms = new Operation("Analysis", "AddRemoveTransforms");
        public static readonly Operation EditTransforms = new Operation("Analysis", "EditTransforms");
        public static readonly Operation EditMatrices = new Operation("Analysis", "EditMatrices");
        public static readonly Operation EditEvaluation = new Operation("Analysis", "EditEvaluation");
        public static readonly Operation EditValidation = new Operation("Analysis", "EditValidation");
        public static readonly Operation EditReport = new Operation("Analysis", "EditReport");
        public static readonly Operation EditXml = new Operation("Analysis", "EditXml");
        public static readonly Operation FlagSample = new Operation("Analysis", "FlagSample");
        /// <summary>
        /// The DataImport group runs to ValidateInternalImportIntegrity. The several
        /// ImportMeasurement variants are separate operations, each with its own Op string.
        /// </summary>
        public static readonly Operation ImportMeasurement = new Operation("DataImport", "ImportMeasurement");
        public static readonly Operation ImportMeasurementRequiresCertification = new Operation("DataImport", "ImportMeasurementRequiresCertification");
        public static readonly Operation ImportMeasurementRequiresCertificationFromThisPC = new Operation("DataImport", "ImportMeasurementRequiresCertificationFromThisPC ");
        public static readonly Operation ImportMeasurementRequiresNoModification = new Operation("DataImport", "ImportMeasurementRequiresNoModification");
        public static readonly Operation ImportNonMeasurement = new Operation("DataImport", "ImportNonMeasurement");
        public static readonly Operation ImportFromAnyFolder = new Operation("DataImport", "ImportFromAnyFolder");
        public static readonly Operation ImportFromApprovedFolder = new Operation("DataImport", "ImportFromApprovedFolder");
        public static readonly Operation ValidateInternalImportIntegrity = new Operation("DataImport", "ValidateInternalImportIntegrity");
        /// <summary>
        /// The DataExport group holds CertifyExports, one entry per export format or target, and
        /// ExportDataAnyFolder.
        /// </summary>
        public static readonly Operation CertifyExports = new Operation("DataExport", "CertifyExports");
        public static readonly Operation ExportDataXLS = new Operation("DataExport", "ExportDataXLS");
        public static readonly Operation ExportDataXLSX = new Operation("DataExport", "ExportDataXLSX");
        public static readonly Operation ExportDataXLSXProtect = new Operation("DataExport", "ExportDataXLSXProtect");
        public static readonly Operation ExportDataPDF = new Operation("DataExport", "ExportDataPDF");
        public static readonly Operation ExportDataDOC = new Operation("DataExport", "ExportDataDOC");
        public static readonly Operation ExportDataDOCX = new Operation("DataExport", "ExportDataDOCX");
        public static readonly Operation ExportDataDOCXProtect = new Operation("DataExport", "ExportDataDOCXProtect");
        public static readonly Operation ExportDataXML = new Operation("DataExport", "ExportDataXML");
        public static readonly Operation ExportDataXSLT = new Operation("DataExport", "ExportDataXSLT");
        public static readonly Operation ExportDataPlugIn = new Operation("DataExport", "ExportDataPlugIn");
        public static readonly Operation ExportDataAnyFolder = new Operation("DataExport", "ExportDataAnyFolder");
        public static readonly Operation EditProtocolQC = new Operation("QC", "EditProtocolQC");
        public static readonly Operation CreateQCNow = new Operation("QC", "CreateQCNow");
        public static readonly Operation EditQCFile = new Operation("QC", "EditQCFile");
        /// <summary>
        /// These entries share the Def ElectronicSignatures, separate from Analysis. So
        /// ResultsAuthorshipForSaving and SaveResults differ in Def as well as in Op.
        /// </summary>
        public static readonly Operation ProtocolApprovalForLaunch = new Operation("ElectronicSignatures", "ProtocolApprovalForLaunch");
        public static readonly Operation ResultsAuthorshipForExporting = new Operation("ElectronicSignatures", "ResultsAuthorshipForExporting");
        public static readonly Operation ResultsAuthorshipForPrinting = new Operation("ElectronicSignatures", "ResultsAuthorshipForPrinting");
        public static readonly Operation ResultsAuthorshipForSaving = new Operation("ElectronicSignatures", "ResultsAuthorshipForSaving");
        /// <summary>
        /// The Scripting group has three operations: create or edit, view, and execute.
        /// </summary>
        public static readonly Operation CreateEditScripts = new Operation("Scripting", "CreateEditScripts");
        public static readonly Operation ViewScripts = new Operation("Scripting", "ViewScripts");
        public static readonly Operation ExecuteScripts = new Operation("Scripting", "ExecuteScripts");
    }
}
