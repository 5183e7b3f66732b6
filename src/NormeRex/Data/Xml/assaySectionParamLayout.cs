using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>A layout parameter of an assay section: a value for each position, edited as its mode says.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionParamLayout
	{
		/// <remarks/>
		public string Description { get; set; }
		/// <summary>The one value given to every position.</summary>
		public string DefaultValue { get; set; }
		/// <summary>The values of the positions (read in place of DefaultValue where given).</summary>
		public string DefaultValues { get; set; }
		/// <summary>The sample types whose positions may be edited.</summary>
		public string EditableTypes { get; set; }
		[XmlAttribute]
		public string id { get; set; }
		/// <summary>The (1-based) number of the transform the parameter belongs to.</summary>
		[XmlAttribute]
		public byte TransNum { get; set; }
		[XmlIgnore]
		public bool TransNumSpecified { get; set; }
		[XmlAttribute]
		public assaySectionParamLayoutMode Mode { get; set; }
		[XmlIgnore]
		public bool ModeSpecified { get; set; }
		[XmlAttribute]
		public bool ReadOnly { get; set; }
		[XmlIgnore]
		public bool ReadOnlySpecified { get; set; }
	}
}
