using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public enum assaySectionParamLayoutMode
	{
		/// <summary>Placeholder: no caller names a value of this attribute yet, and XmlSerializer needs an enum to have at least one member.</summary>
		Default,

		/// <summary>Each position has its own value (the stored default values are read).</summary>
		Individuell,

		/// <summary>The layout's values are edited in a grid (the mode of a layout section that names none).</summary>
		DataGrid,
	}
}
