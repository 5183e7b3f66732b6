using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A layout as stored in assay and run files. A plate layout holds either one
	/// <see cref="SingleLayoutLight"/> or one <see cref="MultiLayout"/> entry per container; a rack
	/// layout holds a <see cref="GroupSequence"/>.
	/// </summary>
	[Serializable, XmlInclude(typeof(ExtendedLayout))]
	public class UserLayoutType
	{
		/// <remarks/>
		public UserLayoutTypeLayoutDimensions LayoutDimensions { get; set; }

		/// <remarks/>
		[XmlArrayItem("SampleType", IsNullable = false)]
		public SampleType[] SampleTypes { get; set; }

		/// <remarks/>
		public UserLayoutTypeSingleLayoutLight SingleLayoutLight { get; set; }

		/// <remarks/>
		[XmlArrayItem("LayoutPositions", IsNullable = false)]
		public UserLayoutTypeLayoutPositions[] MultiLayout { get; set; }

		/// <remarks/>
		public UserLayoutTypeGroupSequence GroupSequence { get; set; }

		/// <summary>When not specified the layout is a plate.</summary>
		[XmlAttribute]
		public LayoutType Type { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool TypeSpecified { get; set; }

		/// <summary>The example plate's measurements file in the package (read by UnpackedAssayPackage).</summary>
		[XmlAttribute]
		public string RawData { get; set; }

		/// <summary>The example plate's field data file in the package.</summary>
		[XmlAttribute]
		public string FieldData { get; set; }
	}
}
