using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlType(Namespace = "http://www.normerex.com/ReportSchema")]
	public enum Alignment
	{
		/// <remarks/>
		Left,

		/// <remarks/>
		Centre,

		/// <remarks/>
		Right
	}
}
