using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySection
	{
		[XmlAttribute]
		public assaySectionID id { get; set; }
		[XmlElement("ParamEntry")]
		public assaySectionParamEntry[] ParamEntry { get; set; }
		/// <remarks/>
		public assaySectionParamTable ParamTable { get; set; }
		/// <summary>How the section is shown and edited.</summary>
		[XmlAttribute]
		public assaySectionType type { get; set; }
		/// <summary>The name the user gave the section.</summary>
		[XmlAttribute]
		public string customName { get; set; }
		/// <summary>The instructions shown with the section.</summary>
		public string instruction { get; set; }
		/// <summary>The raw data edit box of a raw data section.</summary>
		public assaySectionRawDataEditBox RawDataEditBox { get; set; }
		/// <remarks/>
		[XmlIgnore]
		public bool typeSpecified { get; set; }
		/// <summary>A layout parameter of a transform section.</summary>
		public assaySectionParamLayout ParamLayout { get; set; }
		/// <summary>The option combos of a transform section (each option a set of tweaks of the protocol).</summary>
		[XmlElement("TweakCombo")]
		public assaySectionTweakCombo[] TweakCombo { get; set; }
		/// <summary>The expression by sample group settings of a transform section.</summary>
		public assaySectionExpressionBySampleGroup ExpressionBySampleGroup { get; set; }
		/// <summary>The dose-response curves settings of a transform section.</summary>
		public assaySectionDoseResponseCurves DoseResponseCurves { get; set; }
	}
}
