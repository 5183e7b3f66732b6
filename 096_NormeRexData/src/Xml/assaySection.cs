using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySection
	{
		[XmlAttribute]
		public assaySectionID id { get; set; }
		[XmlElement("ParamEntry")]
		public assaySectionParamEntry[] ParamEntry { get; set; }
		/// <remarks/>
		public assaySectionParamTable ParamTable { get; set; }
	}
}
