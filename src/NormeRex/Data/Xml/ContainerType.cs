using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// Specifies the container type.
	/// </summary>
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute()]
	public enum ContainerType
	{
		/// <remarks/>
		Microplate,

		/// <remarks/>
		Rack,
	}
}
