using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(AnonymousType=true)]
	public enum BindingsCategoryPropertyType
	{
		/// <remarks/>
		String,
		/// <remarks/>
		StringMultiLine,
		/// <remarks/>
		Bool,
		/// <remarks/>
		Int,
		/// <remarks/>
		Double,
		/// <remarks/>
		Colour,
		/// <remarks/>
		Selection,
		/// <remarks/>
		MultiSelection,
		/// <remarks/>
		Xml,
		/// <remarks/>
		OuterXml,
		/// <remarks/>
		MultiBinding,
		/// <remarks/>
		SimpleString,
		/// <remarks/>
		MultiLineText,
		/// <remarks/>
		Boolean,
		/// <remarks/>
		Integer,
		/// <remarks/>
		BrushHexRgbCode,
		/// <remarks/>
		SingleSelectionString,
		/// <remarks/>
		SelectionString,
		/// <remarks/>
		ChildXml,
		/// <remarks/>
		MultipleStrings,
	}
}
