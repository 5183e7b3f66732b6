using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(Namespace = "http://www.normerex.com/ReportSchema")]
	public enum RepOrientation
	{
		/// <remarks/>
		Horizontal,

		/// <remarks/>
		Vertical,

		Portrait,
	}
}
