using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The refAssayUploadedBy element of a section paragraph.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionPRefAssayUploadedBy
	{
	}
}
