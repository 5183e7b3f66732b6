using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssay
	{
		/// <remarks/>
		public AssayRunDetailsAssayUserData UserData { get; set; }

		/// <summary>Comma separated numbers, one for each column of the table data; the column
		/// numbered 0 holds the sample names.</summary>
		[XmlAttribute]
		public string ArrayTransNums { get; set; }

		/// <summary>The file name of the protocol the run was calculated with, as it was opened.</summary>
		[XmlAttribute]
		public string ProtocolOriginalFileName { get; set; }
	}
}
