using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A single-container layout stored as text: "TypeId,Group" pairs, one pair per position.
	/// </summary>
	[Serializable]
	public class SimpleLayout
	{
		/// <remarks/>
		[XmlText]
		public string Value { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string RawData { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string FieldData { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string Thumb { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string Caption { get; set; }
	}
}
