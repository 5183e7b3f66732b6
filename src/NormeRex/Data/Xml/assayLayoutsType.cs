using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public enum assayLayoutsType
	{
		/// <summary>Layouts that do not set Type are plate layouts; only rack layouts write it.</summary>
		Plate,

		/// <remarks/>
		Rack,

		/// <summary>A cross-tab layout: its sample table lists sample numbers rather than positions.</summary>
		CrossTab,
	}
}
