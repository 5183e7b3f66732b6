using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The field data text.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataFieldDataContents
	{
		/// <remarks/>
		[XmlText]
		public string Value { get; set; }
	}
}
