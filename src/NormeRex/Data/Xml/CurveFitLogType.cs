using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(Namespace = "http://www.normerex.com/matrixtransformanalysis")]
	public enum CurveFitLogType
	{
		/// <remarks/>
		None,
		/// <remarks/>
		Log10,
		/// <remarks/>
		LogN,
		/// <remarks/>
		Log2,
	}
}
