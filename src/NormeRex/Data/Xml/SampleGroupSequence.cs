using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// One run of a rack layout's group sequence.
	/// </summary>
	[Serializable]
	public class SampleGroupSequence
	{
		/// <remarks/>
		[XmlElement("Sample")]
		public SampleGroupSequenceSample[] Sample { get; set; }
	}
}
