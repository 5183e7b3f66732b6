using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>The settings of an expression by sample group section: the transform it edits and how it is shown.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionExpressionBySampleGroup
	{
		/// <remarks/>
		public string DataTitle { get; set; }
		/// <remarks/>
		public string Description { get; set; }
		/// <summary>The (1-based) number of the transform the section edits.</summary>
		[XmlAttribute]
		public int TransNum { get; set; }
		[XmlAttribute]
		public bool ShowSampleTypesSelector { get; set; }
	}
}
