using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public enum LayoutRulesMultiLayoutApplication
	{
		/// <remarks/>
		Every,

		/// <remarks/>
		One,

		/// <remarks/>
		OneOrMore,
	}
}
