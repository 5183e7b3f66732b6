namespace NormeRex.Desktop.Reporting
{
	using System;

	using NormeRex.Data.Xml;
	using NormeRex.Desktop.Security;
	using NormeRex.PlugIns.Reporting;
	using NormeRex.ReportXmlConversion;

	/// <summary>
	/// Provides extension methods for <see cref="ResultsExportTargetType"/>
	/// </summary>
	public static class ReportingExtensions
	{
		/// <summary>
		/// Converts the ReportFormat to ResultsExportTargetType.
		/// </summary>
		/// <param name="reportFormat">The report format to be converted.</param>
		/// <returns>Converted report format.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">reportFormat</exception>
		public static ResultsExportTargetType Convert(this ReportFormat reportFormat)
		{
			switch (reportFormat)
			{
				case ReportFormat.PDF:
					return ResultsExportTargetType.PDF;

				case ReportFormat.XLSX:
					return ResultsExportTargetType.XlsxWorkbook;

				case ReportFormat.DOCX:
					return ResultsExportTargetType.DOCX;

				case ReportFormat.XML:
					return ResultsExportTargetType.XML;

				case ReportFormat.XSLT:
					return ResultsExportTargetType.XSLT;
			}

			// Any ReportFormat not listed in the switch throws.
			throw new ArgumentOutOfRangeException("reportFormat");
		}

		/// <summary>
		/// Gets the file extension from the ResultsExportTargetType.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		/// <returns>String representation of the extension.</returns>
		public static string GetExportResultsExtension(this ResultsExport configuration)
		{
			// Unknown target types, PlugIn among them, return an empty extension.
			switch (configuration.TargetType)
			{
				case ResultsExportTargetType.PDF:
					return ".pdf";

				case ResultsExportTargetType.XlsWorkbook:
					return ".xls";

				case ResultsExportTargetType.XlsxWorkbook:
					return ".xlsx";

				case ResultsExportTargetType.DOC:
					return ".doc";

				case ResultsExportTargetType.DOCX:
					return ".docx";

				case ResultsExportTargetType.XML:
					return ".xml";

				case ResultsExportTargetType.XSLT:
					// An XSLT export uses its own configured extension and falls back to .xml when
					// none is set.
					if (!string.IsNullOrEmpty(configuration.XsltOptions.XsltExtention))
					{
						return configuration.XsltOptions.XsltExtention;
					}
					return ".xml";

				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Gets the ReportConversion file save format from the ResultsExportTargetType.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		/// <returns>ReportConversion file save format.</returns>
		public static FileSaveFormat GetExportResultsSaveFormat(this ResultsExport configuration)
		{
			// XML, XSLT and PlugIn are not produced by the report converter, so they map to Unknown.
			switch (configuration.TargetType)
			{
				case ResultsExportTargetType.PDF:
					return FileSaveFormat.Pdf;

				case ResultsExportTargetType.XlsWorkbook:
					return FileSaveFormat.Excel97To2003;

				case ResultsExportTargetType.XlsxWorkbook:
					return FileSaveFormat.Xlsx;

				case ResultsExportTargetType.DOC:
					return FileSaveFormat.Doc;

				case ResultsExportTargetType.DOCX:
					return FileSaveFormat.Docx;
			}

			return FileSaveFormat.Unknown;
		}

		/// <summary>
		/// Gets the security operation from the ResultsExportTargetType.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		/// <returns>Operation representing the security operation to be used.</returns>
		public static Operation GetOperation(this ResultsExport configuration)
		{
			// Returns null for target types that have no matching security operation.
			switch (configuration.TargetType)
			{
				case ResultsExportTargetType.PDF:
					return Operations.ExportDataPDF;

				case ResultsExportTargetType.XML:
					return Operations.ExportDataXML;

				case ResultsExportTargetType.XlsWorkbook:
					return Operations.ExportDataXLS;

				case ResultsExportTargetType.XlsxWorkbook:
					return Operations.ExportDataXLSX;

				case ResultsExportTargetType.DOC:
					return Operations.ExportDataDOC;

				case ResultsExportTargetType.DOCX:
					return Operations.ExportDataDOCX;

				case ResultsExportTargetType.XSLT:
					return Operations.ExportDataXSLT;

				case ResultsExportTargetType.PlugIn:
					return Operations.ExportDataPlugIn;
			}

			return null;
		}

		/// <summary>
		/// Gets the security operation from the ReportFormat.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <returns>Operation representing the security operation to be used.</returns>
		public static Operation GetOperation(this ReportFormat format)
		{
			// The format-to-operation choices here must match Convert, for example Rtf to DOCX.
			switch (format)
			{
				case ReportFormat.PDF:
					return Operations.ExportDataPDF;

				case ReportFormat.XLSX:
					return Operations.ExportDataXLSX;

				case ReportFormat.DOCX:
					return Operations.ExportDataDOCX;

				case ReportFormat.XML:
					return Operations.ExportDataXML;

				case ReportFormat.XSLT:
					return Operations.ExportDataXSLT;
			}

			return null;
		}

		/// <summary>
		/// Gets the security operation from the FileSaveFormat.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <returns>Operation representing the security operation to be used.</returns>
		public static Operation GetOperation(this FileSaveFormat format)
		{
			// Only PDF, XLSX and DOCX have an operation here; XLS, DOC and the rest return null.
			switch (format)
			{
				case FileSaveFormat.Pdf:
					return Operations.ExportDataPDF;

				case FileSaveFormat.Xlsx:
					return Operations.ExportDataXLSX;

				case FileSaveFormat.Docx:
					return Operations.ExportDataDOCX;
			}

			return null;
		}

		/// <summary>
		/// Determines whether the given export configuration is a custom export.
		/// </summary>
		/// <param name="configuration">The export configuration to be evaluated.</param>
		/// <returns>True if the export configuration is a custom export, false otherwise.</returns>
		public static bool IsCustomExport(this ResultsExport configuration)
		{
			// Custom exports are the ones that go through XML, XSLT or an add-in instead of the
			// report converter.
			return
				configuration.TargetType == ResultsExportTargetType.XML ||
				configuration.TargetType == ResultsExportTargetType.XSLT ||
				configuration.TargetType == ResultsExportTargetType.PlugIn;
		}

		/// <summary>
		/// The PDF engines named in the assay (print document, iTextSharp form, MigraDoc) stand nowhere in the
		/// report conversion: each, and any value not listed, leaves the engine to the converter (Default).
		/// </summary>
		public static ConverterEngineType GetReportingEngineType(this assayPdfReportingEngine engine)
		{
			switch(engine)
			{
				case assayPdfReportingEngine.ReportViewerPrintDocument:
					return ConverterEngineType.Default;
				case assayPdfReportingEngine.ItextSharpXfaForm:
					return ConverterEngineType.Default;
				case assayPdfReportingEngine.MigraDoc:
					return ConverterEngineType.Default;
				default:
					return ConverterEngineType.Default;
			}
			
		}
	}
}
