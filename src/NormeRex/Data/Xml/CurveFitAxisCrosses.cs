using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(Namespace = "http://www.normerex.com/ChartCustomizations")]
	public enum CurveFitAxisCrosses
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
