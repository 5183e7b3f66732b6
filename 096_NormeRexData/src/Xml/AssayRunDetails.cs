using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The run details file of an assay run: what the user entered and flagged for the run.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true), XmlRoot(Namespace = "", IsNullable = false)]
	public class AssayRunDetails
	{
		/// <remarks/>
		public AssayRunDetailsAssay Assay { get; set; }
	}
}
