using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The sequence the rows of a parameter table are generated from.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionParamTableSequence
	{
		/// <remarks/>
		[XmlAttribute]
		public string NameBase { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public double DataBase { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public double Factor { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public double Increment { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public double Divisor { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool DivisorSpecified { get; set; }

		/// <summary>The sample type the rows belong to; 0 when not set.</summary>
		[XmlAttribute]
		public int LayoutAssociatedTypeId { get; set; }
	}
}
