/*
 * Defines a fixed catalogue of notification kinds as static readonly fields. Each field is built
 * from three arguments passed to the NotificationKind constructor: an identifier string in GUID
 * form, a default message or null, and a group list. The group list is either
 * Build.GroupsHolder.Groups or a new one-element array naming a single group such as "Calculation"
 * or "ResetReportTemplate". Callers reach a kind through its field, so the object each field names
 * is fixed once the class has been initialized.
 */
namespace NormeRex.PlugIns.Saam
{
	/// <summary>
	/// Static field initializers run in textual order during type initialization. An exception from
	/// any one constructor call, including the read of Build.GroupsHolder.Groups, leaves the whole
	/// class unusable, and later accesses throw TypeInitializationException.
	/// </summary>
	public static class KnownNotifications
	{
		/// <summary>
		/// The first argument is the only value that sets one field apart from the others here.
		/// Messages and group lists repeat across fields (see AutoImportParamLayout and
		/// AutoImportParamTable), so any new entry needs an identifier distinct from the ones
		/// already listed.
		/// </summary>
		public static readonly NotificationKind ESSystemNotSecured = new NotificationKind("618327FC-069B-4AC1-83AE-47327A7FF11D", null, Build.GroupsHolder.Groups);

		/// <summary>
		/// Kinds with fixed text pass it as the second argument. Those passing null, such as
		/// ESSystemNotSecured above, get no default text from this class.
		/// </summary>
		public static readonly NotificationKind TargetResultsLocationInvalid = new NotificationKind("79517B1D-E8CB-4113-A5E2-3CECB69EAF34", "Failed to save assay results using current Results Naming setting.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind ProtocolReadonly = new NotificationKind("4800760E-D203-4C25-9F23-1713412CCBF1", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind ResultsReadonly = new NotificationKind("2FAFB1F1-AC89-436A-BEE9-ACD59BA5C0FD", null, Build.GroupsHolder.Groups);

		/// <summary>
		/// Most kinds, this one included, take their groups from Build.GroupsHolder.Groups. The 21
		/// fields that pass a literal array instead are each tied to the single group that array
		/// names.
		/// </summary>
		public static readonly NotificationKind ExampleMeasurementDataUsed = new NotificationKind("227A65EF-E61E-4A76-8357-3850E63B0EB4", "Example/previous measurement data has been loaded to help with getting started.", Build.GroupsHolder.Groups);

		/// <summary>
		/// The new array expression runs once per field, so each "Calculation" field holds its own
		/// array instance rather than sharing one. The escaped quotes put the word Calculate in
		/// quotation marks inside the message text.
		/// </summary>
		public static readonly NotificationKind RecalculationRequired = new NotificationKind("F3E6191F-7963-437A-925C-AA428CE1DECA", "Press \"Calculate\" to generate the results for the new settings.", new[] { "Calculation" });

		public static readonly NotificationKind TemplateIsBeingEdited = new NotificationKind("8F83C277-1687-4B56-B0B9-BFDCA123037E", "Template.docx file has been opened for editing in Word/WordPad.", new[] { "Calculation" });

		public static readonly NotificationKind TemplateUpdateRequired = new NotificationKind("1a78899e-a201-4d8f-b81a-31bf867eaa1c", "Report elements have changed since the last report template modification.", new[] { "Calculation" });

		public static readonly NotificationKind MSWordLocked = new NotificationKind("8D869119-0DDD-4BE9-9AB5-F9B1A1C55BCB", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind NoPrinters = new NotificationKind("35B77DD1-48BF-480F-BD9B-72CC76B7D306", "No printers are installed. Printing functions will not be available.", Build.GroupsHolder.Groups);

		/// <summary>
		/// ReportTemplateLocked and the next field are the only kinds in the "ResetReportTemplate"
		/// group; the first passes a null message, the second fixed text.
		/// </summary>
		public static readonly NotificationKind ReportTemplateLocked = new NotificationKind("323FC11C-1ED9-49EF-ADEF-15FE8F620F90", null, new[] { "ResetReportTemplate" });

		public static readonly NotificationKind ReportTemplateUpdated = new NotificationKind("A72D0EA1-8281-4E1B-9E2B-D35386CEB7ED", "If the Template is open in another application it may not refer to the latest version.", new[] { "ResetReportTemplate" });

		public static readonly NotificationKind LicensedFeatureUnavailable = new NotificationKind("DA4484F2-9195-4686-9696-00116AD03C89", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind LicenseSupportEndingSoon = new NotificationKind("FD7C7D1A-8E19-4343-99FA-6BDEDD7F10CF", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind ApplicationUpdateFound = new NotificationKind("48FFAC2E-203D-4EFA-BAB2-33B332028EAD", null, Build.GroupsHolder.Groups);

		/// <summary>
		/// AnalysisControlInvalidFlagging and AnalysisControlInvalidFlagsRemoved form a pair. Both
		/// pass a null message and the "Calculation" group, so only their identifiers tell them
		/// apart.
		/// </summary>
		public static readonly NotificationKind AnalysisControlInvalidFlagging = new NotificationKind("8D19D0CA-F3E7-4CA1-9CC4-647CBB30E597", null, new[] { "Calculation" });

		public static readonly NotificationKind AnalysisControlInvalidFlagsRemoved = new NotificationKind("20AE429E-09D9-4E74-A9B4-0F67F370FB88", null, new[] { "Calculation" });

		public static readonly NotificationKind TemporaryFolderLocked = new NotificationKind("1FFC4D10-DDFF-4DD9-97AC-16485E55E1D2", null, Build.GroupsHolder.Groups);

		/// <summary>
		/// Only ExportFailed carries fixed text about export. ExportAborted and
		/// ExportFileCouldNotBeFound are separate kinds with null messages, and the latter is
		/// placed in the "Calculation" group instead of Build.GroupsHolder.Groups.
		/// </summary>
		public static readonly NotificationKind ExportFailed = new NotificationKind("310D3B33-BFC9-46C6-A874-2DEB242EB128", "Unable to resolve the export target file path.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind NotValidMtaConfig = new NotificationKind("c6af7eb9-96bb-41fa-894d-e0c9a40bea87", null, Build.GroupsHolder.Groups);

		/// <summary>
		/// Seven AutoImport kinds follow, one per kind of imported data. Each has its own
		/// identifier, a fixed message and Build.GroupsHolder.Groups.
		/// </summary>
		public static readonly NotificationKind AutoImportSampleIDs = new NotificationKind("BBD67981-20AC-4EEB-B5C7-2EF19736D6A8", "Sample IDs data was imported automatically.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind AutoImportContainerIDs = new NotificationKind("6D59E5BA-2325-415F-8F28-19B62FA4BE27", "Container IDs data was imported automatically.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind AutoImportFieldData = new NotificationKind("1847CEA9-EBCB-4564-B13F-116641ABE419", "Field data was imported automatically.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind AutoImportMeasurements = new NotificationKind("7CDE4D71-51D4-41FA-B1B7-229F57E9B68C", "Measurements were imported automatically.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind AutoImportParamEntry = new NotificationKind("896419B9-382D-4FFC-9745-BF5B53395DD8", "Parameter was imported automatically.", Build.GroupsHolder.Groups);

		/// <summary>
		/// AutoImportParamLayout and AutoImportParamTable pass identical message text and the same
		/// group source, so the identifier is the only argument that differs between them.
		/// </summary>
		public static readonly NotificationKind AutoImportParamLayout = new NotificationKind("AF0D80D6-BF14-4AB2-895B-2CB540A098BF", "Parameters were imported automatically.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind AutoImportParamTable = new NotificationKind("CE44FD05-22FE-4D4F-BF71-F476324AC716", "Parameters were imported automatically.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind ExportAborted = new NotificationKind("C577932F-F4ED-4F92-A641-4621ABDFDEAE", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind PrintAborted = new NotificationKind("EE17FF0B-5B29-403F-886A-50D894B37EB5", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind ExportFileCouldNotBeFound = new NotificationKind("209F38EF-9142-4A10-BA56-2A5B821B768B", null, new[] { "Calculation" });

		public static readonly NotificationKind AnalysisProFeatureMissing = new NotificationKind("D549916E-5094-4131-9317-B0E5C8A1E72A", null, new[] { "Calculation" });

		public static readonly NotificationKind AnalysisForbidden = new NotificationKind("95BFC62A-8807-46DA-99EC-57DD29FDE049", null, new[] { "Calculation" });

		public static readonly NotificationKind AssayEventProFeatureMissing = new NotificationKind("353C1B90-22E5-4D53-A91F-056F66EA25B9", null, new[] { "Calculation" });

		public static readonly NotificationKind AssayEventScriptExecutionDenied = new NotificationKind("D4608C69-4006-4571-B59E-7DB44297CFA3", null, new[] { "Calculation" });

		public static readonly NotificationKind AssayEventScriptInitializationFailed = new NotificationKind("59D04D4B-1259-4F9D-90A0-FF98C23B96D2", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind FolderPollNotInstalled = new NotificationKind("E9CCCD0E-FF34-4959-8AB2-334A5A75DB41", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind MultiplePlateTipInformation = new NotificationKind("CA2AD896-FB29-4578-9740-3CBA1CE6358A", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind ProtocolCreatedInNewerVersion = new NotificationKind("23B58D0E-C23F-441A-94B8-45105E259831", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind CanNotPerformCalculate = new NotificationKind("83950EE4-8D57-4D8C-80BE-17D2994697B2", null, new[] { "Calculation" });

		public static readonly NotificationKind SaveForbiddenOnImport = new NotificationKind("BC967A24-7942-4F86-AB56-93CE2AE744EE", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind SaveForbiddenOnCalculation = new NotificationKind("00249C62-0F7A-4130-AFD9-D58360C8C2C0", null, new[] { "Calculation" });

		public static readonly NotificationKind UserGroupIsNotConfigured = new NotificationKind("8DC42ABB-2AF1-429D-A3B8-13789B9A0506", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind RackDynamicTipInformation = new NotificationKind("AE57FFF3-9598-4F33-984C-EDD1657E4F3D", null, Build.GroupsHolder.Groups);

		/// <summary>
		/// RackFixedLayoutLessTipInformation and RackFixedLayoutMoreTipInformation are placed in
		/// the "Calculation" group. The neighbouring rack kinds, RackDynamicTipInformation and
		/// RackNotEnoughMeasurementsTipWarning, use Build.GroupsHolder.Groups instead.
		/// </summary>
		public static readonly NotificationKind RackFixedLayoutLessTipInformation = new NotificationKind("40F8DDF2-A187-41E8-9B93-2FB09F8F44B3", null, new[] { "Calculation" });

		public static readonly NotificationKind RackFixedLayoutMoreTipInformation = new NotificationKind("E75FB49E-83A5-4933-A877-8AA56CA0E3EC", null, new[] { "Calculation" });

		public static readonly NotificationKind RackNotEnoughMeasurementsTipWarning = new NotificationKind("845BB0EB-78A2-4F48-BB5E-CE212EAB4228", null, Build.GroupsHolder.Groups);

		public static readonly NotificationKind ProtocolDataMissedError = new NotificationKind("74BDA76A-FCDA-411B-BD0A-500F8356EF4A", null, new[] { "Calculation" });

		public static readonly NotificationKind GlobalEventScriptChanged = new NotificationKind("DE5AA2B2-887F-47DB-8B0D-0D4467752D8D", null, new[] { "Calculation" });

		/// <summary>
		/// The names /calc here and /import-raw below appear only inside message text. Nothing in
		/// this class reads or checks command-line arguments.
		/// </summary>
		public static readonly NotificationKind CalculationCommandArgumentIgnored = new NotificationKind("9E472768-370E-4071-BE86-7B0A379FABCE", "Command-line argument /calc is for use with assay-protocol file.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind ImportRawCommandArgumentIgnored = new NotificationKind("BC24FBD6-1AED-41A9-A178-B05535175B55", "Command-line argument /import-raw is for use with assay-protocol file.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind FillAllUnusedSamples = new NotificationKind("583EE7AC-15B4-44F4-9015-B9C63C8CEC80", "Double-click on a position to fill the whole layout with the selected sample type.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind NoPermissionsForEditLayout = new NotificationKind("581E655D-AB15-4E29-A18E-A6A27B8ED17C", "You do not have permission to edit layouts", Build.GroupsHolder.Groups);

		public static readonly NotificationKind NonMeasuredPositionsDetected = new NotificationKind("0C2C8B12-A914-472D-8ABB-49262FFCE1FC", "There are samples defined where there are no measurements.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind NonUsedLayoutPositionsDetected = new NotificationKind("EF6BD212-5189-4EB7-8A21-7EC1C0900116", "All samples are either unmeasured or marked as unused on the layout.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind XmlConversionWarning = new NotificationKind("F0A689D0-81D5-42EE-BF90-B43564C310E5", "A problem occurred during report generation process", new[] { "Calculation" });

		public static readonly NotificationKind ReportChartUpdatedInfo = new NotificationKind("B3B35117-8B98-413E-A598-7415D4F9B2A7", null, new[] { "Calculation" });

		public static readonly NotificationKind ReportChartUpdateFailedWarning = new NotificationKind("82AC1970-F910-41E7-9739-5020DE782119", null, new[] { "Calculation" });

		/// <summary>
		/// ProtocolNotSigned and ResultsNotSigned differ only in identifier and in which file type
		/// the message names.
		/// </summary>
		public static readonly NotificationKind ProtocolNotSigned = new NotificationKind("85C22167-847D-4136-987C-9A9ADC413EBD", "This assay-protocol file has not been electronically signed.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind ResultsNotSigned = new NotificationKind("85BBFE76-4372-4EC9-B6C1-43BC1428FAFA", "This assay-results file has not been electronically signed.", Build.GroupsHolder.Groups);

		/// <summary>
		/// ImportMissingFieldData and ImportExcessFieldData cover opposite outcomes of the same
		/// import: field matrices absent versus field matrices present but ignored.
		/// </summary>
		public static readonly NotificationKind ImportMissingFieldData = new NotificationKind("9BC908DB-0004-45F5-BB4C-9E12EA40F43D", "The imported measurements data does not contain Field matrices.", Build.GroupsHolder.Groups);

		public static readonly NotificationKind ImportExcessFieldData = new NotificationKind("4EEAF018-3720-493A-AD17-CDD24F8EF814", "The imported measurements data contains Field matrices that were ignored.", Build.GroupsHolder.Groups);
	}
}
