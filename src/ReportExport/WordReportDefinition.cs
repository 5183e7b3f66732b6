/*
 * Extends ReportElementHolder with a Word template string, a report header and footer, and a
 * ProtectionOptions object for Word protection.
 */
namespace ReportExport
{
	using NormeRex.Data.Xml;
	using System;

	class WordReportDefinition : ReportElementHolder
	{
	#region WordFileInfo Properties

		internal String WordTemplate { get; set; }

		internal ReportHeader ReportHeader { get; set; }

		internal ReportFooter ReportFooter { get; set; }

		internal ProtectionOptions WordProtectionSettings { get; set; }

	#endregion
	}
}
