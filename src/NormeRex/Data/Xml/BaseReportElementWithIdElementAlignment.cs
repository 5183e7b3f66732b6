using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(AnonymousType=true, Namespace = "http://www.normerex.com/ReportExcelRender")]
	public enum BaseReportElementWithIdElementAlignment
	{
		/// <remarks/>
		ToRight,
		
		/// <remarks/>
		ToBottom,
		VerticalCenterLeft,
		Left,
		Right,
		/// <summary>Centred.</summary>
		Center,
	}
}
