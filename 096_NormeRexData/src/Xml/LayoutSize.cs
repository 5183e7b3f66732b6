using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(Namespace = "http://www.normerex.com/matrixtransformanalysis")]
	public enum LayoutSize
	{
		/// <remarks/>
		Custom,

		/// <remarks>The preset image sizes Charting's ReportHelpers reads (an image with no size given is Medium).</remarks>
		Large,

		/// <remarks/>
		Medium,

		/// <remarks/>
		Small,
	}
}
