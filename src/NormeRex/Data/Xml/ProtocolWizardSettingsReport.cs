using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// Report limits of the protocol wizard: how many numerical and field matrices the report shows.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ProtocolWizardSettingsReport
	{
		/// <remarks/>
		[XmlAttribute]
		public int MatrixLimit { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool MatrixLimitSpecified { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int FieldLimit { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool FieldLimitSpecified { get; set; }
	}
}
