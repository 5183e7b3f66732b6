using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The type of ConditionalFormatting used by the Excel renderer
	/// </summary>
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(Namespace = "http://www.normerex.com/ReportExcelRender")]
	public enum ConditionalFormatting
	{
		/// <remarks/>
		None,
		/// <remarks/>
		DataBar,
		/// <remarks/>
		ColourScale,
	}
}
