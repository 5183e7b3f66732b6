using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(IncludeInSchema = false)]
	public enum ItemsChoiceType
	{
		/// <remarks/>
		DynamicSample,

		/// <remarks/>
		Sample,

		/// <remarks/>
		UnusedSpace,
	}
}
