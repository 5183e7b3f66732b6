using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A sample of a rack run, taking Replicates consecutive positions.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class SampleGroupSequenceSample
	{
		/// <remarks/>
		[XmlAttribute]
		public int TypeId { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int Group { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int Replicates { get; set; }
	}
}
