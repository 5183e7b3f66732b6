using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A parameter table of an assay section (standard concentrations, doses, dilution factors,
	/// ...).
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionParamTable
	{
		/// <remarks/>
		public string Description { get; set; }

		/// <remarks/>
		public string TipBoxText { get; set; }

		/// <remarks/>
		public string Names { get; set; }

		/// <remarks/>
		public string Data { get; set; }

		/// <remarks/>
		public assaySectionParamTableSequence Sequence { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string id { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public byte TransNum { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool TransNumSpecified { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int NumRows { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public assaySectionParamTableDataType DataType { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool DataTypeSpecified { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string NameTitle { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string DataTitle { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string NameBase { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int SeriesRepeatDefault { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool SeriesRepeatDefaultSpecified { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public bool ReadOnly { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool ReadOnlySpecified { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public bool ShowTipBox { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool ShowTipBoxSpecified { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string MtaXPath { get; set; }
	}
}
