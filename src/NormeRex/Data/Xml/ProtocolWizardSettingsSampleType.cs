using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A sample type as the protocol wizard settings hold it; converts to and from
	/// <see cref="SampleType"/>.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ProtocolWizardSettingsSampleType
	{
		/// <remarks/>
		[XmlAttribute]
		public int Id { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string Name { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string Colour { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public InherentType InherentType { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool InherentTypeSpecified { get; set; }

		/// <remarks>Whether the wizard offers the sample type selected from the start.</remarks>
		[XmlAttribute]
		public bool Default { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool DefaultSpecified { get; set; }
	}
}
