using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public enum ProtocolWizardSettingsTechnologyFormatting
	{
		/// <remarks/>
		DecimalPlaces,

		/// <remarks/>
		SignificantFigures,

		/// <remarks/>
		Scientific,

		/// <remarks/>
		All,
	}
}
