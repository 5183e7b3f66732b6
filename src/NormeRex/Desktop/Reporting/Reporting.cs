namespace NormeRex.Desktop.Reporting
{
	using System;
	using System.IO;

	using NormeRex.Common;
	using NormeRex.Data;
	using NormeRex.Data.Xml;
	using NormeRex.Desktop.Security;
	using NormeRex.Macro.Desktop;
	using NormeRex.PlugIns.Configuration;
	using NormeRex.PlugIns.IO;
	using NormeRex.PlugIns.Packages;
	using NormeRex.ReportXmlConversion;
	using NormeRex.ReportXmlConversion.Helpers;

	using global::Support;

	/// <summary>
	/// Represents <see cref="Reporting"/>.
	/// </summary>
	public class Reporting
	{
		/// <summary>
		/// Holds the settings whose DefaultEncoding is used when writing XSLT exports.
		/// </summary>
		private readonly IExportWizardSettings exportWizardSettings;
		private readonly ISecurityManagerClient security;
		private readonly ISandbox sandbox;
		private readonly ISecurityConfigurator securityConfigurator;
		private readonly IRootMacroSource macroSource;
		private readonly IXmlReportConverter reportConverter;

		/// <summary>
		/// Reporting constructor
		/// </summary>
		public Reporting(ISecurityManagerClient enhancedSecurity, IExportWizardSettings exportWizardSettings, ISandbox sandbox, ISecurityConfigurator securityConfigurator, IRootMacroSource macroSource, IXmlReportConverter reportConverter)
		{
			// Every dependency is required; a null argument fails construction instead of a later
			// call.
			if (enhancedSecurity == null)
			{
				throw new ArgumentNullException("enhancedSecurity");
			}

			this.security = enhancedSecurity;
			this.exportWizardSettings = exportWizardSettings ?? throw new ArgumentNullException("exportWizardSettings");
			this.sandbox = sandbox ?? throw new ArgumentNullException("sandbox");
			this.securityConfigurator = securityConfigurator ?? throw new ArgumentNullException("securityConfigurator");
			this.macroSource = macroSource ?? throw new ArgumentNullException("macroSource");
			this.reportConverter = reportConverter ?? throw new ArgumentNullException("reportConverter");
		}

		private IExportWizardSettings ExportWizardSettings
		{
			get { return this.exportWizardSettings; }
		}

		private ISecurityManagerClient Security
		{
			get { return this.security; }
		}

		private ISandbox Sandbox
		{
			get { return this.sandbox; }
		}

		private ISecurityConfigurator SecurityConfigurator
		{
			get { return this.securityConfigurator; }
		}

		private IRootMacroSource MacroSource
		{
			get { return this.macroSource; }
		}

		private IXmlReportConverter ReportConverter
		{
			get { return this.reportConverter; }
		}

		/// <summary>
		/// Converts the report.
		/// </summary>
		/// <param name="protocol">The protocol.</param>
		/// <param name="xmlFilePath">Path of the input xml report file.</param>
		/// <param name="format">The required file format.</param>
		/// <param name="targetFilePath">Path of the output file.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="notificationHandler">The notification handler.</param>
		/// <returns>
		/// Path of the result file. In general it's <paramref name="targetFilePath"/>,
		/// but if it is not given, a path is generated in the sandbox. Empty when the conversion failed.
		/// </returns>
		public string ConvertXmlReport(IAssayPackageProtocol protocol, string xmlFilePath, FileSaveFormat format, string targetFilePath = null, TargetType targetType = TargetType.Export, SaamNotificationHandler notificationHandler = null)
		{
			ReportConversionParameters parameters = this.CreateReportConversionParameters(protocol, xmlFilePath, format, targetFilePath, targetType, notificationHandler);
			return this.CreateXmlReport(parameters);
		}

		/// <summary>
		/// Exports the report using the given XSL transformation.
		/// </summary>
		/// <param name="reportFilePath">Path of the input report file.</param>
		/// <param name="outputFilePath">Path of the output file.</param>
		/// <param name="xsltFilePath">Path of the XSL transformation.</param>
		/// <param name="errorMessage">The error message if the export failed.</param>
		/// <returns>True if the export succeeded, false otherwise.</returns>
		public bool XslTransformExport(string reportFilePath, string outputFilePath, string xsltFilePath, out string errorMessage)
		{
			// DefaultEncoding comes from the export wizard settings, so the XSLT output encoding
			// follows what the user configured there.
			XsltExporter transform = new XsltExporter(reportFilePath, outputFilePath, xsltFilePath)
			{
				DefaultEncoding = this.ExportWizardSettings.DefaultEncoding
			};

			// Failures come back as false plus errorMessage instead of an exception.
			return transform.TryExport(out errorMessage);
		}

		/// <summary>
		/// Steps run in a fixed order: fill in the output path, read the report, apply protection,
		/// create the folder, convert.
		/// </summary>
		private string CreateXmlReport(ReportConversionParameters parameters)
		{
			// With no target path, a path with the format's extension is generated in the sandbox.
			if (String.IsNullOrEmpty(parameters.OutputFilePath))
			{
				string extension = XmlConverterExtensions.GetExtension(parameters.Format);
				parameters.OutputFilePath = this.Sandbox.GeneratePath(extension, "Report");
			}

			// Protection is set on the deserialized Report object, so it must happen after loading
			// and before Convert.
			Report report = ModelSerializer.DeserializeFile<Report>(parameters.XmlReportPath);
			ReportProtection(parameters, report);
			CreateOutputDirectory(parameters);
			// A failed conversion is logged and returns an empty path.
			return this.ConvertReportToRequiredFormat(parameters, report) ? parameters.OutputFilePath : string.Empty;
		}

		private bool ConvertReportToRequiredFormat(ReportConversionParameters parameters, Report report)
		{
			try
			{
				// The parameters carry the output path, the format, the engine, the optional
				// template and the macro source.
				this.ReportConverter.Convert(report, parameters);
				return true;
			}
			catch (Exception ex)
			{
				// The message lists the input, format, engine and output so a failed conversion
				// can be traced in the log.
				string message = "The report conversion failed with the given settings: "
					+ $"(xml: {parameters.XmlReportPath}, "
					+ $"format: {parameters.Format}, "
					+ $"engine: {parameters.EngineType}, "
					+ $"output: {parameters.OutputFilePath})";

				Logger.Error(message, ex);
				return false;
			}
		}

		private static void CreateOutputDirectory(ReportConversionParameters parameters)
		{
			// GetDirectoryName returns null for a root path, so the directory is not created in
			// that case.
			string directory = Path.GetDirectoryName(parameters.OutputFilePath);
			if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
			{
				DirectoryInfo di = Directory.CreateDirectory(directory);
			}
		}

		/// <summary>
		/// Protection applies only when security is enabled and a non-empty password is configured;
		/// otherwise the report is left unchanged.
		/// </summary>
		private void ReportProtection(ReportConversionParameters parameters, Report report)
		{
			string password = this.SecurityConfigurator.GetReportProtectionPassword();

			if (!this.Security.IsEnabled || string.IsNullOrEmpty(password))
			{
				return;
			}

			// Only the spreadsheet and Word formats get protection; PDF and all other formats fall
			// through unchanged.
			switch (parameters.Format)
			{
				case FileSaveFormat.Excel97To2003:
				case FileSaveFormat.Xlsx:
					// Besides the password, the user must also hold the protect operation for the
					// format, or the output stays unprotected.
					if (this.Security.CanPerformOperation(Operations.ExportDataXLSXProtect, false, false))
					{
						report.Protect = Protect.All;
						report.ProtectSpecified = true;
						report.ProtectionPassword = password;
					}

					break;

				case FileSaveFormat.Docx:
				case FileSaveFormat.Doc:
					if (this.Security.CanPerformOperation(Operations.ExportDataDOCXProtect, false, false))
					{
						// Word output takes a configured protection level, while spreadsheets are
						// only switched on with Protect.Yes.
						report.ProtectWord = this.SecurityConfigurator.GetWordProtectionLevel();
						report.ProtectWordSpecified = true;
						report.WordProtectionPassword = password;
					}

					break;
			}
		}

		private ReportConversionParameters CreateReportConversionParameters(IAssayPackageProtocol protocol, string xmlFilePath, FileSaveFormat format, string targetFilePath = null, TargetType targetType = TargetType.Export, SaamNotificationHandler notificationHandler = null)
		{
			if (protocol == null)
			{
				throw new ArgumentNullException("protocol");
			}

			// A missing or unparsable pdfReportingEngine attribute leaves the enum at its default
			// value, which GetReportingEngineType maps to the converter's own choice (Default).
			System.Enum.TryParse(protocol.AssayXml?.DocumentElement?.Attributes["pdfReportingEngine"]?.Value, out assayPdfReportingEngine pdfReportingEngine);
			ConverterEngineType engineType = pdfReportingEngine.GetReportingEngineType();

			ReportConversionParameters parameters = new ReportConversionParameters
			{
				XmlReportPath = xmlFilePath,
				OutputFilePath = targetFilePath,
				Format = format,
				EngineType = format == FileSaveFormat.Pdf ? engineType : XmlConverterExtensions.ConvertToEngineType(format),
				TargetType = targetType,
				TemplateFileDocxPath = this.GetTemplatePath(protocol),
				NotificationHandler = notificationHandler,
				MacroSource = this.MacroSource
			};

			return parameters;
		}
		/// <summary>
		/// Returns null when the protocol has no docx template file on disk.
		/// </summary>
		private string GetTemplatePath(IAssayPackageProtocol protocol)
		{
			// use the protocol's docx template if it exists
			if (File.Exists(protocol.ReportTemplateDocxPath))
			{
				return protocol.ReportTemplateDocxPath;
			}

			// otherwise return null
			return null;
		}
	}
}
