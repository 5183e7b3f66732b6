using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The run's field data: the field values as text, and the names of its matrices.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataFieldData
	{
		/// <remarks/>
		public AssayRunDetailsAssayUserDataFieldDataContents Contents { get; set; }

		/// <remarks/>
		[XmlArrayItem("Matrix", IsNullable = false)]
		public AssayRunDetailsAssayUserDataFieldDataMatrix[] MatrixNames { get; set; }
	}
}
