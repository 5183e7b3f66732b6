using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute()]
	public enum AxisType
	{

		/// <remarks/>
		Cycle,

		/// <remarks/>
		Time,

		/// <remarks/>
		Distance,

		/// <remarks/>
		Spectral,

		/// <remarks/>
		Window,

		/// <remarks/>
		Index,

		/// <remarks>Numeric x values.</remarks>
		Numeric,
	}
}
