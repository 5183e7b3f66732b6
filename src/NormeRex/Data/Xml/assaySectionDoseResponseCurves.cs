using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>The settings of a dose-response curves section: the transform(s) it edits and how it is shown.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionDoseResponseCurves
	{
		/// <remarks/>
		public string Description { get; set; }
		/// <summary>The (1-based) number of the transform the section edits.</summary>
		[XmlAttribute]
		public int TransNum { get; set; }
		/// <summary>The numbers of the transforms the section edits, comma separated.</summary>
		[XmlAttribute]
		public string TransNums { get; set; }
		[XmlAttribute]
		public bool ShowSampleTypesSelector { get; set; }
	}
}
