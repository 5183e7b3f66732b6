using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The default calibrator concentrations of the protocol wizard: the first concentration and the
	/// factor from one to the next.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ProtocolWizardSettingsCalibratorDefault
	{
		/// <remarks/>
		[XmlAttribute]
		public double First { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public double Multiplier { get; set; }
	}
}
