using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The raw data text.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataRawDataContents
	{
		/// <remarks/>
		[XmlText]
		public string Value { get; set; }
	}
}
