using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(Namespace="http://www.normerex.com/ReportBaseSchema")]
	public enum AxisCrosses
	{
		/// <remarks/>
		MinimumAxisValue,
		/// <remarks/>
		MaximumAxisValue,
		/// <remarks/>
		Automatic,
		/// <remarks/>
		AxisValue,
	}
}
