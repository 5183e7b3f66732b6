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

		/// <summary>The file the readings were uploaded from (the legacy plug-ins' run details).</summary>
		[XmlAttribute]
		public string UploadedFilePath { get; set; }
	}
}
