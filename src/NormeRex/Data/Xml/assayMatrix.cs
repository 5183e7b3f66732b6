using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A measurement matrix of the assay definition file.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assayMatrix
	{
		/// <remarks/>
		[XmlAttribute]
		public assayMatrixType Type { get; set; }
	}
}
