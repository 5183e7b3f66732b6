using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// Word uses alignment to automatically size columns in a table.
	///     The auto fit behavior attempts to keep the column content all on one line.
	///     Any column with this behavior is expanded if needed to fit the content.
	///     The values for this setting are taken from the equivalent Word formatting options.
	/// </summary>
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(Namespace = "http://www.normerex.com/ReportWordRender")]
	public enum AutoFitBehavior
	{
		/// <remarks/>
		AutoFitToContents,
		/// <remarks/>
		AutoFitToWindow,
		/// <remarks/>
		FixedColumnWidths,
	}
}
