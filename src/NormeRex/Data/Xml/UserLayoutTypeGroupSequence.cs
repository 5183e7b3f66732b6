using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The runs of a rack layout, in order. Items and ItemsElementName are parallel: the element
	/// name tells whether a run holds dynamic samples.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class UserLayoutTypeGroupSequence
	{
		/// <remarks/>
		[XmlElement("DynamicSample", typeof(SampleGroupSequence))]
		[XmlElement("Sample", typeof(SampleGroupSequence))]
		[XmlElement("UnusedSpace", typeof(SampleGroupSequence))]
		[XmlChoiceIdentifier("ItemsElementName")]
		public SampleGroupSequence[] Items { get; set; }

		/// <remarks/>
		[XmlElement("ItemsElementName")]
		[XmlIgnore]
		public ItemsChoiceType[] ItemsElementName { get; set; }
	}
}
