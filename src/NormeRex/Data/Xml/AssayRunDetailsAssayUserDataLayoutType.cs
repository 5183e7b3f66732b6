using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(AnonymousType = true)]
	public enum AssayRunDetailsAssayUserDataLayoutType
	{

		/// <remarks/>
		Alternate,

		/// <remarks/>
		User,

		/// <remarks/>
		Default,

		/// <remarks/>
		TextualStringMatrix,

		/// <remarks/>
		Item3,

		/// <remarks/>
		Unknown,
	}
}
