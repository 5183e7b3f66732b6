using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A layout dimension the protocol wizard offers: its width (columns) and height (rows).
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ProtocolWizardSettingsDimension
	{
		/// <remarks/>
		[XmlAttribute]
		public int Width { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int Height { get; set; }
	}
}
