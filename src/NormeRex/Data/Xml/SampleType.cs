using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A sample type of a layout: its Id is the TypeId that layout positions refer to.
	/// </summary>
	[Serializable]
	public class SampleType
	{
		/// <remarks/>
		[XmlAttribute]
		public int Id { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string Name { get; set; }

		/// <summary>The colour as text, e.g. "#FFFFFFFF" or "White".</summary>
		[XmlAttribute]
		public string Colour { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public InherentType InherentType { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool InherentTypeSpecified { get; set; }
	}
}
