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

		/// <remarks>Sized from the content (no size given).</remarks>
		Calculated,

		/// <remarks>The view's default size.</remarks>
		Default,
	}
}
