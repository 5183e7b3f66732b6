using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The protocol wizard settings file (pws.config.xml): the sample types, detection technologies,
	/// calibrator defaults, container type and report limits the wizard offers.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true), XmlRoot(Namespace = "", IsNullable = false)]
	public class ProtocolWizardSettings
	{
		/// <remarks/>
		[XmlArrayItem("SampleType", IsNullable = false)]
		public ProtocolWizardSettingsSampleType[] SampleTypes { get; set; }

		/// <remarks/>
		[XmlArrayItem("Technology", IsNullable = false)]
		public ProtocolWizardSettingsTechnology[] DetectionTechnologies { get; set; }

		/// <remarks/>
		public ProtocolWizardSettingsCalibratorDefault CalibratorDefault { get; set; }

		/// <remarks/>
		public ProtocolWizardSettingsReport Report { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public ContainerType ContainerType { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool ContainerTypeSpecified { get; set; }

		/// <summary>The layout dimensions the wizard offers as presets (custom ones are added to them).</summary>
		[XmlArrayItem("Dimension", IsNullable = false)]
		public ProtocolWizardSettingsDimension[] LayoutDimensions { get; set; }
	}
}
