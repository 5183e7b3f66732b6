using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(AnonymousType=true, Namespace = "http://www.normerex.com/matrixtransformanalysis")]
	public enum CurveEvaluationType
	{
		/// <remarks/>
		CalcX,
		/// <remarks/>
		CalcY,
		/// <remarks/>
		Parameter,
		/// <remarks/>
		AreaUnderCurve,
		/// <remarks/>
		SpecifiedXCoordinate,
		/// <remarks/>
		IntermediateResult,
		/// <remarks/>
		Subtraction,
	}
}
