using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>A combo of an assay section: each option names the tweaks of the protocol it applies.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionTweakCombo
	{
		/// <summary>The text shown beside the combo.</summary>
		public string Label { get; set; }
		/// <summary>The namespace prefixes the tweaks' XPaths use.</summary>
		public Namespaces Namespaces { get; set; }
		/// <remarks/>
		public assaySectionTweakComboOptions Options { get; set; }
		[XmlAttribute]
		public string id { get; set; }
	}

	/// <summary>The options of a tweak combo and the node their XPaths start from.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionTweakComboOptions
	{
		[XmlElement("Option")]
		public assaySectionTweakComboOptionsOption[] Option { get; set; }
		[XmlAttribute]
		public string XPathRoot { get; set; }
	}

	/// <summary>One option of a tweak combo: its name and the tweaks it applies.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionTweakComboOptionsOption
	{
		[XmlElement("Tweak")]
		public Tweak[] Tweak { get; set; }
		[XmlAttribute]
		public string Name { get; set; }
	}
}
