using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public enum assayPdfReportingEngine
	{
		/// <summary>Placeholder: no caller names a value of this attribute yet, and XmlSerializer needs an enum to have at least one member.</summary>
		Default,

		/// <summary>The suite's own PDF report engine, used when the assay names none.</summary>
		NormeRex,

		/// <summary>PDF engines of the desktop's report conversion (ReportingExtensions reads them).</summary>
		ReportViewerPrintDocument,
		ItextSharpXfaForm,
		MigraDoc,
	}
}
