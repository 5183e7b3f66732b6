using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>The way an assay section is shown and edited (its <c>type</c> attribute).</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public enum assaySectionType
	{
		/// <remarks/>
		Standard,
		/// <remarks/>
		RawDataEditor,
		/// <remarks/>
		InputTable,
		/// <remarks/>
		InputSummary,
	}
}
