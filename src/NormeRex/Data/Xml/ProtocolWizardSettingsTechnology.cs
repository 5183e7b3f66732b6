using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A detection technology the protocol wizard offers, with the numerical formatting, units and
	/// value range its measurements get by default.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ProtocolWizardSettingsTechnology
	{
		/// <remarks/>
		[XmlAttribute]
		public string Name { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public ProtocolWizardSettingsTechnologyFormatting Formatting { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public byte Precision { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string Units { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public double Min { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public double Max { get; set; }
	}
}
