using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The layouts of an assay: their dimensions and sample types, the layouts themselves (the
	/// first is the default, the others alternatives) and the rules a layout must keep.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assayLayouts
	{
		/// <remarks/>
		[XmlArrayItem("SampleType", IsNullable = false)]
		public SampleType[] SampleTypes { get; set; }

		/// <summary>Each item is a <see cref="SimpleLayout"/>, a <see cref="UserLayoutType"/> or an
		/// <see cref="ExtendedLayout"/>.</summary>
		[XmlElement("Layout", typeof(SimpleLayout))]
		[XmlElement("UserLayout", typeof(UserLayoutType))]
		[XmlElement("ExtendedLayout", typeof(ExtendedLayout))]
		public object[] Items { get; set; }

		/// <remarks/>
		[XmlArrayItem(IsNullable = false)]
		public LayoutRules[] Rules { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public byte Width { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public byte Height { get; set; }

		/// <summary>Comma separated Ids of the calibrator sample types.</summary>
		[XmlAttribute]
		public string CalibratorIds { get; set; }

		/// <summary>Whether the layout editor may only erase positions (no new samples).</summary>
		[XmlAttribute, DefaultValue(false)]
		public bool EraseOnly { get; set; }

		/// <remarks/>
		[XmlAttribute, DefaultValue(assayLayoutsType.Plate)]
		public assayLayoutsType Type { get; set; }
	}
}
